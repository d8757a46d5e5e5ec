/*
 * Keeps a static registry of named modules, each with an icon, an enabled flag and a list of
 * assembly names. Constructing a Module adds it to Collection and hands each of its assembly names
 * to LoadAssembly with status Unload. Run and CheckEnable then look modules up by name. The
 * ModuleName overloads pass the enum's ToString text, so they share entries with the string
 * overloads.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace Syriren
{
    public class Module
    {
        public static Dictionary<string, Module> Collection = new Dictionary<string, Module>();

        public string Name;
        public string Icon;
        public bool IsEnabled;
        public List<string> NeedDlls;

        public Module(string name, string icon, List<string> needDlls, bool isEnabled)
        {
            // A null name leaves the instance unregistered, with all fields at their defaults.
            if (name == null) return;
            if (Collection == null) Collection = new Dictionary<string, Module>();

            Name = name;
            // A duplicate name keeps the first registration. This instance gets only Name and is
            // not added.
            if (!Collection.ContainsKey(name))
            {
                if (needDlls != null)
                {
                    foreach (var item in needDlls)
                    {
                        LoadAssembly.AddOneDll(item, DllStatus.Unload);
                    }
                }
                Icon = icon;
                NeedDlls = needDlls;
                IsEnabled = isEnabled;
                Collection.Add(name, this);
            }
        }

        public Module(string name, List<string> needDlls, bool isEnabled) : this(name, null, needDlls, isEnabled) { }

        public Module(ModuleName name, List<string> needDlls, bool isEnabled) : this(name.ToString(), needDlls, isEnabled) { }

        /// <summary>
        /// Loads the module's assemblies (each once), then runs todo. A module that is unknown or not enabled
        /// shows the program's own message instead.
        /// </summary>
        public static void Run(string name, EventHandler todo, bool hasPop)
        {
            if (!CheckEnable(name)) { new Pop("No this Module(" + name + ")."); return; }
            // CheckEnable has just confirmed the key, so this lookup cannot miss.
            new LoadAssembly(Collection[name].NeedDlls, todo);
        }

        public static void Run(ModuleName name, EventHandler todo, bool hasPop)
        {
            Run(name.ToString(), todo, hasPop);
        }

        public static bool CheckEnable(string name)
        {
            // Null or unregistered names give false rather than throwing.
            return name != null && Collection.ContainsKey(name) && Collection[name].IsEnabled;
        }

        public static bool CheckEnable(ModuleName name)
        {
            return CheckEnable(name.ToString());
        }
    }
}
