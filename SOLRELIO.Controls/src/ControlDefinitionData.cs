/*
 * Holds one menu or control item's settings as bindable properties, and children of the same type
 * build a tree of items. Each wrapped setter stores the value and then calls the base class's
 * OnPropertyChanged with the property name, so bound views can follow changes made at runtime. All
 * string settings start empty, and Children starts as an empty list. Dispose walks the tree,
 * releasing each child before detaching the list.
 */
using SOLRELIO.Core;
using System.Collections.Generic;
using System.Windows.Input;

namespace SOLRELIO.Controls
{
    /// <summary>
    /// This is a supporting class for control definition  note type resides in core project .
    /// it is used to support the runtime changes for the menu items.
    /// </summary>
    public class ControlDefinitionData : SOLRELIOBase
    {
        /// <summary>
        /// String settings start as empty strings rather than null, so readers and bindings see ""
        /// until a value is assigned.
        /// </summary>
        private string _Name = string.Empty;
        private string _Label = string.Empty;
        private string _CanPrint = string.Empty;
        private string _CommandName = string.Empty;
        private string _LicensedIf = string.Empty;
        private string _IncludeIf = string.Empty;
        private string _LaunchModeIf = string.Empty;
        private string _PrivilegeIf = string.Empty;
        private string _Source = string.Empty;
        private string _SmallIconPath = string.Empty;
        private string _ShortCutKey = string.Empty;

        /// <summary>
        /// Enabled and Action keep the bool default of false until they are set.
        /// </summary>
        private bool _Enabled;
        private List<ControlDefinitionData> _Children;
        private ICommand _Command;
        private bool _Action;
        /// <summary>
        /// ObjectInfo starts as a boxed false, not null.
        /// </summary>
        private object _ObjectInfo = false;

        /// <summary>
        /// Like the other wrapped properties, the setter raises the change notification on every
        /// assignment, even when the new value equals the old one.
        /// </summary>
        public string Name
        {
            get { return _Name; }
            set
            {
                _Name = value;
                OnPropertyChanged("Name");
            }
        }

        public string Label
        {
            get { return _Label; }
            set
            {
                _Label = value;
                OnPropertyChanged("Label");
            }
        }


        public string CanPrint
        {
            get { return _CanPrint; }
            set
            {
                _CanPrint = value;
                OnPropertyChanged("CanPrint");
            }
        }


        public bool Enabled
        {
            get { return _Enabled; }
            set
            {
                _Enabled = value;
                OnPropertyChanged("Enabled");
            }
        }


       

        public string CommandName
        {
            get { return _CommandName; }
            set
            {
                _CommandName = value;
                OnPropertyChanged("CommandName");
            }
        }


        public string LicensedIf
        {
            get { return _LicensedIf; }
            set
            {
                _LicensedIf = value;
                OnPropertyChanged("LicensedIf");
            }
        }


        public string IncludeIf
        {
            get { return _IncludeIf; }
            set
            {
                _IncludeIf = value;
                OnPropertyChanged("IncludeIf");
            }
        }


        public string LaunchModeIf
        {
            get { return _LaunchModeIf; }
            set
            {
                _LaunchModeIf = value;
                OnPropertyChanged("LaunchModeIf");
            }
        }


        public string PrivilegeIf
        {
            get { return _PrivilegeIf; }
            set
            {
                _PrivilegeIf = value;
                OnPropertyChanged("PrivilegeIf");
            }
        }


        public string Source
        {
            get { return _Source; }
            set
            {
                _Source = value;
                OnPropertyChanged("Source");
            }
        }


        public string SmallIconPath
        {
            get { return _SmallIconPath; }
            set
            {
                _SmallIconPath = value;
                OnPropertyChanged("SmallIconPath");
            }
        }

        public string ShortCutKey
        {
            get { return _ShortCutKey; }
            set
            {
                _ShortCutKey = value;
                OnPropertyChanged("ShortCutKey");
            }
        }

        /// <summary>
        /// Only replacing the whole list raises a notification; adding or removing items in a plain
        /// List gives bound views no change event. The setter also accepts null.
        /// </summary>
        public List<ControlDefinitionData> Children
        {
            get { return _Children; }
            set { _Children = value; OnPropertyChanged("Children"); }
        }

        public ICommand Command
        {
            get { return (ICommand)_Command; }
            set { _Command = value; OnPropertyChanged("Command"); }
        }

        public bool Action
        {
            get { return _Action; }
            set { _Action = value; OnPropertyChanged("Action"); }
        }

        public object ObjectInfo
        {
            get { return _ObjectInfo; }
            set { _ObjectInfo = value; OnPropertyChanged("ObjectInfo"); }
        }

        /// <summary>
        /// These two auto-properties raise no change notification, unlike the wrapped properties
        /// above.
        /// </summary>
        public bool IsLauncher { get; set; }
        public bool IsMenuItem { get; set; }
        /// <summary>
        /// Wraps this item in a one-element list, so it can bind where a collection is expected.
        /// Each call builds a new list.
        /// </summary>
        public List<ControlDefinitionData> SelfList
        {
            get { return new List<ControlDefinitionData>() { this }; }
        }
        public ControlDefinitionData()
        {
            IsMenuItem = false;
            // Children is created here so callers can add to it straight away without a null
            // check, until Dispose sets it to null.
            _Children = new List<ControlDefinitionData>();
        }

        /// <summary>
        /// Disposes each child first, then clears and drops the list, so Children is null after
        /// disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_Children != null)
                {
                    // Entries that are null or not ControlDefinitionData are skipped by the
                    // as-cast, while each real child's Dispose recurses through its own children,
                    // so the whole subtree is released.
                    System.Collections.IEnumerator enumerator = _Children.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        var child = enumerator.Current as ControlDefinitionData;
                        if (child != null)
                        {
                            child.Dispose();
                            child = null;
                        }
                    }
                    // The list is cleared only after the loop ends, because changing a List while
                    // it is being enumerated throws.
                    _Children.Clear();
                    _Children = null;
                }
            }
            // The base class's Dispose runs in both cases, whether or not disposing is true.
            base.Dispose(disposing);
        }
    }
}
