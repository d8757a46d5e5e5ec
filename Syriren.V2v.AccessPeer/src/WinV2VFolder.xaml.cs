/*
 * Carries the choices for adding a virtual folder: share type, name, upload permission and first
 * share, plus a copy constructor.
 */
using System;
using System.Windows;

namespace Syriren.V2v.AccessPeer
{
    public class AddVFolderResult
    {
        public ShareType Type { get; set; }
        public string Name { get; set; }
        public bool AllowUpload { get; set; }
        public string FirstShare { get; set; }

        public AddVFolderResult()
        {

        }

        /// <summary>
        /// Copies the four properties one by one; a null argument throws on the first read.
        /// </summary>
        public AddVFolderResult(AddVFolderResult old)
        {
            Type = old.Type;
            Name = old.Name;
            AllowUpload = old.AllowUpload;
            FirstShare = old.FirstShare;
        }

    }

}
