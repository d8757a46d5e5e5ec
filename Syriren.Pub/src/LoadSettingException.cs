/*
 * Exception type that carries no message or data beyond the base Exception.
 */
using System;

namespace Syriren
{
	public class LoadSettingException : Exception
	{
		public LoadSettingException()
			: base()
		{

		}
	}
}
