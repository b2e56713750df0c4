/*
 * Keyed collection of variables looked up by Name, so adding a second variable with a name already
 * present throws. Dispose disposes every contained variable and then empties the collection.
 */
using System;
using System.Collections.ObjectModel;

namespace SOLRELIO.Data
{
    public class VariableCollection : KeyedCollection<string, IVariable>,  IDisposable
    {
        protected override string GetKeyForItem(IVariable item)
        {
            return item.Name;
        }

        /// <summary>
        /// Walks the items with the collection's enumerator and disposes each non-null variable
        /// before clearing.
        /// </summary>
        public void Dispose()
        {
            if (this.Items != null)
            {
                var itemList = this.GetEnumerator();

                if (itemList != null)
                {
                    while (itemList.MoveNext())
                    {
                        IVariable variable = itemList.Current as IVariable;
                        if (variable != null)
                        {
                            variable.Dispose();
                            variable = null;
                        }
                    }
                }

                this.Items.Clear();
            }
        }
    }
}
