/*
 * An assembly-level attribute, allowed once per assembly and not inherited, that copies the string
 * keys given to its constructor into a list exposed through Keys.
 */
using System;
using System.Collections.Generic;

namespace Syriren
{
    /// <summary>
    /// 资源文件"中英文"属性定义,其属性名称是资源对象key
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false, Inherited = false)]
    public class AppResourceKeysAttribute : Attribute
    {
        public List<string> _keys;
        public List<string> Keys { get { return _keys; } }

        public AppResourceKeysAttribute(params string[] keys)
        {
            this._keys = new List<string>();
            foreach (string key in keys)
                this._keys.Add(key);
        }
    }
}
