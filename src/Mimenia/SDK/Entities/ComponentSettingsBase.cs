/*
 * Serves as the base for settings assets tied to a component and, optionally, to one database
 * entry. Init records the owner, entry and category key. GetCategory parses the asset name when no
 * key is stored, and GotDrawer reports whether a subclass overrides OnDatabaseGUI. Destroy
 * detaches the asset from its owner before deleting it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using JetBrains.Annotations;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Mimenia.SDK.Entities
{
    public class ComponentSettingsBase : ScriptableObject, iComponentSettings
    {
        [SerializeField] private ScriptableObject owner;
        
        [CanBeNull, SerializeField] private DatabaseEntry data;

        public iComponent Owner { get { return (iComponent)owner; } private set { owner = (ScriptableObject)value; } }
        public DatabaseEntry Data { get { return data; } }

        private static readonly Dictionary<Type, FieldInfo[]> GlobalFields = new Dictionary<Type, FieldInfo[]>();

        private bool? gotDrawer = null;
        public bool GotDrawer
        {
            get
            {
                if (gotDrawer != null)
                    return gotDrawer.Value;

                // GetMethod finds the most derived override, whose DeclaringType is the overriding
                // subclass; the answer is cached in gotDrawer.
                gotDrawer = GetType().GetMethod("OnDatabaseGUI").DeclaringType != typeof (ComponentSettingsBase);
                return gotDrawer.Value;
            }
        }

        [SerializeField]
        private string categoryKey;
        
        public void Init(iComponent _owner, DatabaseEntry _data, [NotNull] string _categoryKey)
        {
            Owner = _owner;
            data = _data;
            OnInit();
            categoryKey = _categoryKey;

            this.SetDirtySafe();
        }

        public string GetCategory()
        {
            if (string.IsNullOrEmpty(categoryKey))
            {
                // Examples: "def_Customer_x" gives "Customer", "def_x" gives "_global", and "12_x"
                // gives the category of EntityDatabase entry 12; a first part that is not a number
                // makes int.Parse throw.
                string[] spl = name.Split('_');
                if (spl[0] == "def")
                {
                    categoryKey = spl.Length == 3 ? spl[1] : "_global";
                } else
                {
                    int id = int.Parse(spl[0]);

                    EntityData srcEntityData = EntityDatabase.instance[id];
                    categoryKey = srcEntityData.Category.ToString();
                }
            }
        
            return categoryKey;
        }

        
        public void OnGUIChanged()
        {
            
        }

        protected virtual void OnInit() { }

        public virtual void OnDatabaseGUI() { }
        public virtual void OnCategoryGUI() { }

        public void Destroy()
        {
            Debug.Log("Settings with name " + name + " destroyed.");
            // Removal from the owner comes first, while this object is still alive; passing true
            // lets DestroyImmediate delete an asset.
            Owner.RemoveSettings(this);
            DestroyImmediate(this, true);
        }

    }
}
