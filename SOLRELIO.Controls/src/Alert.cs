namespace SOLRELIO.Controls
{
    using SOLRELIO.Common;
    using SOLRELIO.Configuration;
    using SOLRELIO.Data;
    using SOLRELIO.Network;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Equality and ordering both use Name only, so two alerts from different definitions with the
    /// same name count as equal.
    /// </summary>
    public class Alert : IComparable<Alert>
    {

        #region Private Variables 

        private bool _IsAlertExpand;

        private bool _acknowledged;
        private bool _visible;
        private bool _active;
        private DataItem _dataItem;
        /// <summary>
        /// Context is only set by the two-argument constructor; Active, IsActiveState and Text
        /// check it for null, the other localized properties dereference it.
        /// </summary>
        private IDevice Context
        {
            get;
            set;
        }
        #endregion
        /// <summary>
        /// GetHashCode is not overridden to match, so hash-based collections may not treat equal
        /// alerts as one.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            Alert alert = obj as Alert;

            if (alert != null && this.Name == alert.Name)
            {
                return true;
            }

            return false;
        }

        #region Fields

        /// <summary>
        /// Rich Text Box Additional Info Field
        /// </summary>
        private List<string> additionalInfos = new List<string>();
        private string _IsActiveState = string.Empty;
        private AlertActionCollection _actionCollection = new AlertActionCollection();
        private AlertActionsDefinition _AlertActionsDefinition = new AlertActionsDefinition();

        #endregion Fields

        #region constructor
        public Alert(AlertDefinition alertDefinition, IDevice context)
        {
            Definition = alertDefinition;
            Name = alertDefinition.Name;
            Context = context;
        }

        /// <summary>
        /// Alerts made this way have no Context, so Text shows the unlocalized label, and Description
        /// and Resolution throw when read.
        /// </summary>
        public Alert(AlertDefinition alertDefinition)
        {
            Definition = alertDefinition;
            Name = alertDefinition.Name;
        }
        #endregion

        #region Properties        
        public bool IsAlertExpand
        {
            get
            {
                return _IsAlertExpand;
            }
            set
            {
                _IsAlertExpand = value;
            }
        }

        /// <summary>
        /// Gets or sets the Source of Image To show.
        /// </summary>
        /// <value> ImageSource </value>
        public string ImageSource
        {
            get;
            set;
        }


        /// <summary>
        /// Gets or sets a value indicating whether visible.
        /// </summary>
        /// <value>
        ///   true if visible; otherwise, false.
        /// </value>
        public bool Visible
        {
            get
            {
                return _visible;
            }
            set
            {
                _visible = value;

            }
        }

        /// <summary>
        /// Gets or sets the additional infos.
        /// </summary>
        /// <value>list of additional infos</value>
        public List<string> AdditionalInfos
        {
            get
            {
                return additionalInfos;
            }
            set
            {
                additionalInfos = value;
            }
        }

        /// <summary>
        /// Gets or sets is a value indicating whether acknowledged.
        /// </summary>
        /// <value>may be true or false</value>
        public bool Acknowledged
        {
            get
            {
                return _acknowledged;
            }
            set
            {
                _acknowledged = value;
            }
        }

        /// <summary>
        /// Gets or sets is a value indicating whether active.
        /// </summary>
        /// <value>may be true or false</value>
        public bool Active
        {
            get
            {
                return _active;
            }
            // Setting Active also refreshes the localized "Yes"/"No" text, which needs Context.
            set
            {
                _active = value;
                if (Context == null)
                {
                    return;
                }
                if (_active)
                {
                    IsActiveState = Context.ResourceProvider.GetString("Yes");
                }
                else
                {
                    IsActiveState = Context.ResourceProvider.GetString("No");
                }
            }
        }

        /// <summary>
        /// Gets or sets the localized text of the active state.
        /// </summary>
        /// <value>localized active state text</value>
        public string IsActiveState
        {
            get
            {
                // Until Active is set, the state text defaults to the localized "Yes"; without
                // Context it stays empty.
                if (string.IsNullOrWhiteSpace(_IsActiveState) && Context != null)
                {
                    _IsActiveState = Context.ResourceProvider.GetString("Yes");

                }
                return _IsActiveState;
            }
            set
            {
                _IsActiveState = value;
            }
        }
        public DataItem DataItem
        {
            get
            {
                return _dataItem;
            }
            set
            {
                _dataItem = value;
            }
        }
        /// <summary>
        /// Gets or sets the Definition of the alert.
        /// </summary>
        /// <value> AlertDefinition </value>
        public AlertDefinition Definition
        {
            get;
            set;
        }

        /// <summary>
        ///  Gets Alert Text
        /// </summary>
        public string Text
        {
            get
            {
                // With a code the text reads "Code: label", e.g. "E12: Overpressure"; without one
                // it is the label alone.
                string label = Context != null ? Context.ResourceProvider.GetString(Definition.Label) : Definition.Label;
                if (!(string.IsNullOrEmpty(Definition.Code)))
                {
                    return Definition.Code + ": " + label;
                }
                else
                {
                    return label;
                }
            }
        }

        /// <summary>
        /// Gets Alert Action Text
        /// </summary>
        public string ActionText
        {
            // Any failure while reading the action configuration, including a missing variable
            // definition, yields an empty string.
            get
            {
                try
                {

                    FDAVariableDefinition xMask = Context.GetVariableDefinition((Definition.Name)) as FDAVariableDefinition;

                    AlertActionsDefinition xAttribute = xMask.GetElement("AlertActions") as AlertActionsDefinition;

                    if (xAttribute != null) //Check for masked DataItem is not null
                    {

                        // Only the first configured action is looked at; the loop returns on its
                        // first pass.
                        foreach (IConfigurationElement element in xAttribute.Children)
                        {
                            AlertActionDefinition elementAction = (AlertActionDefinition)element;
                            // An "Acknowledge" button shows the localized word for the button
                            // type; any other action shows its own label.
                            if (elementAction.ButtonType != "" && elementAction.ButtonType == "Acknowledge")
                            {
                                return Context.ResourceProvider.GetString(elementAction.ButtonType);
                            }
                            return Context.ResourceProvider.GetString(elementAction.Label);
                        }
                    }
                }
                catch (Exception ex)
                { }
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets or sets the Name of the alert.
        /// </summary>
        /// <value> Name </value>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Gets Alert Description with Resource Provider
        /// </summary>
        public string Description
        {
            get
            {
                return Context.ResourceProvider.GetString(Definition.Description);
            }
        }

        /// <summary>
        /// Gets Alert Resolution Text
        /// </summary>
        public string ResolutionText
        {
            // The "Resolution" heading is shown only when a resolution text exists.
            get { return string.IsNullOrWhiteSpace(Resolution) ? string.Empty : Context.ResourceProvider.GetString("Resolution"); }

        }
        /// <summary>
        /// Gets Resolution Text From Resource
        /// </summary>
        public string Resolution
        {
            get { return Context.ResourceProvider.GetString(Definition.Resolution); }
        }
        /// <summary>
        /// Gets or sets the Action Collection
        /// </summary>
        /// <value> Action Collection </value>
        public AlertActionCollection ActionCollection
        {
            get { return _actionCollection; }
            set { _actionCollection = value; }
        }

        /// <summary>
        /// Gets or sets the AlertActionsDefinition
        /// </summary>
        /// <value> AlertActionsDefinition </value>
        public AlertActionsDefinition AlertActionsDefinition
        {
            get { return _AlertActionsDefinition; }
            set { _AlertActionsDefinition = value; }
        }

        #endregion Public Properties


        #region IComparable Methods

        /// <summary>
        /// Compares the current instance with another object of the same class.
        /// </summary>
        /// <param name="other">The IComparable that will be compared to the current object.</param>     
        public int CompareTo(Alert other)
        {
            // Throws if this Name is null; a null other Name sorts before any non-null name.
            return this.Name.CompareTo(other.Name);
        }

        #endregion

        public List<Alert> LstAlertCondition
        {
            get;
            set;
        }
    }
}
