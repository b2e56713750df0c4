/*
 * Named groups of variables: VariableGroup wraps a VariableCollection and skips adds or removes
 * that would fail on the name, and VariableGroupCollection keys groups by Name.
 */
using System;
using System.Collections.ObjectModel;

namespace SOLRELIO.Data
{
    public class VariableGroup
    {
        public string Name { get; set; }

        protected VariableCollection _VariableCollection = new VariableCollection();

        public VariableGroup(string name)
        {
            this.Name = name;
            this._VariableCollection = new VariableCollection();
        }

        /// <summary>
        /// Checking first makes a repeated name a no-op instead of an exception, so the first
        /// variable added under a name is the one kept.
        /// </summary>
        public void Add(IVariable variable)
        {
            if (!this._VariableCollection.Contains(variable.Name))
            {
                this._VariableCollection.Add(variable);
            }
        }

        /// <summary>
        /// An unknown name is ignored.
        /// </summary>
        public void Remove(string itemName)
        {
            if (this._VariableCollection.Contains(itemName))
            {
                this._VariableCollection.Remove(itemName);
            }
        }
    }

    public class VariableGroupCollection : KeyedCollection<string, VariableGroup>
    {
        protected override string GetKeyForItem(VariableGroup item)
        {
            return item.Name;
        }
    }
}
