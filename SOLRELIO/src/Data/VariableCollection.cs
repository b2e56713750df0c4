/*
 * Holds IVariable objects keyed by Name; Dispose disposes each contained variable and then empties
 * the underlying list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections;

namespace SOLRELIO.Data
{
  public class VariableCollection : KeyedCollection<string, IVariable>, IDisposable
  {
    protected  override string GetKeyForItem(IVariable item)
    {
      return item.Name;
    }

    /// <summary>
    /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
    /// </summary>
    public void Dispose()
    {
      if (this.Items != null)
      {
        IEnumerator enumerator = this.GetEnumerator();
        if (enumerator != null)
        {
          while (enumerator.MoveNext())
          {
            // The non-generic enumerator yields object, hence the cast; entries that are null or
            // not IVariable are skipped.
            IVariable variable = enumerator.Current as IVariable;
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
