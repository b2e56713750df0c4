/*
 * Names a set of variables and keeps them in a VariableCollection, silently ignoring duplicate
 * adds and removes of unknown names.
 */
using System;
using System.Collections.Generic;

namespace SOLRELIO.Data
{
  public class VariableGroup
  {
    public string Name { get; set; }

    protected VariableCollection _VariableCollection = new VariableCollection();

    public VariableGroup(string name)
    {
      Name = name;
      _VariableCollection = new VariableCollection();
    }

    public void Add(IVariable variable)
    {
      // Checking Contains first avoids the ArgumentException that KeyedCollection throws for a
      // duplicate key.
      if (!_VariableCollection.Contains(variable.Name))
      {
        _VariableCollection.Add(variable);
      }
    }

    public void Remove(string itemName)
    {
      if (_VariableCollection.Contains(itemName))
      {
        _VariableCollection.Remove(itemName);
      }
    }
  }
}
