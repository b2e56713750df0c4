/*
 * Runs a multi-page wizard whose pages come from named method paths in the widget definition.
 * ChooseOrLoadMethodPath picks a path, either the configured default or one returned by an
 * option-flow page. It appends that path's page names to an ordered linked list, initializes the
 * controller, loads the first page and subscribes. Load creates a page's view and page object on
 * the first visit and calls ReEnter on later ones, while the Next, Back, Finish and Cancel buttons
 * let the current page act before the widget moves. Pages share values through SetValue and
 * GetValue, and the button layout changes through SetButtonState.
 */
namespace SOLRELIO.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Xml.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media.Animation;
    using System.Windows.Threading;

    using SOLRELIO.Common;
    using SOLRELIO.UI;
    using SOLRELIO.Util;
    using SOLRELIO.Configuration;
    using System.Diagnostics;

    /// <summary>
    /// Interaction logic for MethodWidget.xaml
    /// </summary>
    public partial class MethodWidget : WidgetControl, IWizardContainer, IWizard
    {


        #region class variables

        /// <summary>
        /// List node of the page currently shown; navigation follows its Next and Previous links,
        /// and it is null until the first Load.
        /// </summary>
        private LinkedListNode<PageNode> _CurrentPage;
        /// <summary>
        /// Node that LoadLastPage finds or appends and then loads when a cancel ends the method.
        /// </summary>
        private LinkedListNode<PageNode> _MethodCompletePage;

        /// <summary>
        /// Pages of the added method paths in display order; the same page name may appear more
        /// than once, and lookups by name find the first.
        /// </summary>
        private LinkedList<PageNode> _PageList = new LinkedList<PageNode>();

        /// <summary>
        /// Backing delegate for FinishMethodClicked, raised by btnFinish_Click with the current
        /// page object.
        /// </summary>
        private FinishMethodEventHandler _FinishMethodClicked;

        /// <summary>
        /// Values pages share through SetValue and GetValue; Dispose disposes every stored value
        /// that implements IDisposable, so stored objects are owned by this widget.
        /// </summary>
        private Dictionary<string, object> _TempDictionary;

        /// <summary>
        /// Name last passed to AddMethodPath; RemoveCurrentMethodPath uses it to know which pages
        /// to remove.
        /// </summary>
        private string _CurrentMethodPath = string.Empty;

        /// <summary>
        /// When true, a completed cancel restarts at the first page instead of moving on; see
        /// LoadCancelCallbackHandler.
        /// </summary>
        private bool _IsCustomMethodAbort;
        #endregion

        public string CurrentMethodPath
        {
            get
            {
                return _CurrentMethodPath;
            }
        }

        public event FinishMethodEventHandler FinishMethodClicked
        {
            add { _FinishMethodClicked += value; }
            remove { _FinishMethodClicked -= value; }
        }

        public MethodWidgetDefinition MethodWidgetDefinition { get; set; }

        public MethodWidget()
        {
            InitializeComponent();
            // Size caps in device-independent units.
            this.MaxWidth = 650;
            this.MaxHeight = 450;
            IsMethodAborted = false;
            _TempDictionary = new Dictionary<string, object>();
        }

        public void WidgetClosing()
        {
            // Forwards closing only when a page object has been loaded.
            if (_CurrentPage != null && _CurrentPage.Value != null && _CurrentPage.Value.Page != null)
            {
                _CurrentPage.Value.Page.WidgetClosing();
            }
        }

        protected override IWidgetController CreateDeviceWidget()
        {
            // Without a device no controller is created and null is returned.
            if (Device != null)
            {
                return new MethodWidgetController(Device);
            }

            return null;
        }

        public bool IsMethodAborted { get; set; }

        public bool IsCustomMethodAbort
        {
            get
            {
                return _IsCustomMethodAbort;
            }
            set
            {
                _IsCustomMethodAbort = value;
            }
        }


        public override void Initialize()
        {
            base.Initialize();
            // Null if Definition is some other type; ChooseOrLoadMethodPath and page creation read
            // it without a check.
            MethodWidgetDefinition = Definition as MethodWidgetDefinition;
            ApplyLabels();
        }

        private void ApplyLabels()
        {
            // Captions are read once from the controller's resources using fixed keys; this class
            // does not refresh them on a language change.
            btnBack.Content = Controller.ResourceProvider.GetString("Back");
            btnNext.Content = Controller.ResourceProvider.GetString("Next");
            btnFinish.Content = Controller.ResourceProvider.GetString("Finish");
            btnCancel.Content = Controller.ResourceProvider.GetString("Cancel");
        }

        public void ChooseOrLoadMethodPath(GenericCallback callback)
        {
            try
            {
                // An empty DefaultMethodPath means the path is chosen at run time: the first page
                // of the "OptionFlow" path is created only to ask for a path name, and all setup
                // waits for its GetFlow callback. If no OptionFlow path is defined, neither setup
                // nor the callback runs.
                if (string.IsNullOrEmpty(MethodWidgetDefinition.DefaultMethodPath))
                {
                    MethodPathDefinition defaultMethodPath = GetMethodPath("OptionFlow");
                    if (defaultMethodPath != null)
                    {
                        // Only the first page name of the OptionFlow path is used; its type must
                        // implement IMethodPage, or the cast gives null and the next line throws
                        // into the catch below.
                        MethodPageNameDefinition pageName = defaultMethodPath.Children.First() as MethodPageNameDefinition;
                        MethodPageDefinition definition = MethodWidgetDefinition.View.GetElement(pageName.Name) as MethodPageDefinition;
                        Type type = Device.TypeLoader.LoadType(definition.Type);

                        IMethodPage methodOptionFlow = LoggedInstance.Create(type, Device.Logger) as IMethodPage;
                        methodOptionFlow.Controller = this.Controller;

                        // The path name arrives as the callback argument and is converted with
                        // ToString. Setup then adds the pages, initializes the controller, loads
                        // the first page and starts the subscription, and only after that is the
                        // caller's callback invoked with null.
                        GenericCallback callback2 = new GenericCallback(
                             (callbackPath) =>
                             {
                                 AddMethodPath(callbackPath.ToString());
                                 Controller.Initialize();
                                 BuildLayout();
                                 // The first page's items (and those of later pages, as they are
                                 // built) are read by the widget's subscription.
                                 Controller.Subscribe();
                                 // Applied after the first page loads, so it replaces a ShowFinish
                                 // that Load set for a first page marked IsLast.
                                 SetButtonState(MethodPageButtonState.ShowNext);
                                 callback(null);
                             });

                        methodOptionFlow.GetFlow(callback2);
                    }
                }
                else
                {
                    AddMethodPath(MethodWidgetDefinition.DefaultMethodPath);
                    Controller.Initialize();
                    // Here ShowNext is applied before BuildLayout, so a first page marked IsLast
                    // still ends with the Finish button showing.
                    SetButtonState(MethodPageButtonState.ShowNext);
                    BuildLayout();
                    Controller.Subscribe();
                    callback(null);
                }

            }
            catch (Exception exception)
            {
                // Failures are only logged; the caller's callback is not invoked when an exception
                // is caught.
                Log.Error("Exception at ChooseOrLoadMethodPath : " + exception.Message);
            }
        }

        public void AddMethodPath(string pathName)
        {
            // The name is stored even if no such path exists. Pages already in the list stay, so
            // paths A then B give A's pages followed by B's.
            _CurrentMethodPath = pathName;
            MethodPathDefinition methodPathDefinition = GetMethodPath(pathName);
            if (methodPathDefinition != null)
            {
                foreach (IConfigurationElement configurationelement in methodPathDefinition.Children)
                {
                    MethodPageNameDefinition methodPageNameDefintion = (MethodPageNameDefinition)configurationelement;
                    AddLast(methodPageNameDefintion.Name);
                }
            }
        }

        public void RemoveCurrentMethodPath()
        {
            // Removes, for each page name in the path, the first node with that name; removing the
            // node _CurrentPage points to leaves that node detached, with Next and Previous null.
            MethodPathDefinition methodPathDefinition = GetMethodPath(_CurrentMethodPath);
            if (methodPathDefinition != null)
            {
                foreach (IConfigurationElement configurationelement in methodPathDefinition.Children)
                {
                    MethodPageNameDefinition methodPageNameDefintion = (MethodPageNameDefinition)configurationelement;
                    RemovePage(methodPageNameDefintion.Name);
                }
            }
        }

        public void RemoveMethodPath(string name)
        {
            // Same as RemoveCurrentMethodPath but for any named path; _CurrentMethodPath is left
            // unchanged.
            MethodPathDefinition methodPathDefinition = GetMethodPath(name);
            if (methodPathDefinition != null)
            {
                foreach (IConfigurationElement configurationelement in methodPathDefinition.Children)
                {
                    MethodPageNameDefinition methodPageNameDefintion = (MethodPageNameDefinition)configurationelement;
                    RemovePage(methodPageNameDefintion.Name);
                }
            }
        }

        private MethodPathDefinition GetMethodPath(string pathName)
        {
            // Returns null when the definition has no methodPaths element, when that element is
            // not a path collection, or when the named path is missing or of another type.
            if (!Definition.ContainsElement("methodPaths"))
            {
                return null;
            }
            MethodPathCollectionDefinition methodPaths = Definition.GetElement("methodPaths") as MethodPathCollectionDefinition;

            if (methodPaths == null)
            {
                return null;
            }

            return methodPaths.GetElement(pathName) as MethodPathDefinition;

        }


        private void BuildLayout()
        {
            // Building the layout only loads the first page; later pages are created as they are
            // reached.
            FirstPage();
        }

        private PageNode createPageNode(string name)
        {
            MethodPageDefinition methodDef = MethodWidgetDefinition.View.GetElement(name) as MethodPageDefinition;
            PageNode page = null;

            // An unknown page name gives null, which the Add methods skip.
            if (methodDef != null)
            {
                page = new PageNode();
                page.Definition = methodDef;
            }
            return page;

        }

        public void AddLast(string name)
        {

            PageNode page = createPageNode(name);
            if (page != null)
            {
                _PageList.AddLast(page);
            }
        }

        public void RemovePage(string name)
        {

            PageNode page = GetPageNode(name);
            if (page != null)
            {
                // LinkedList.Remove(T) removes the first node holding this PageNode reference,
                // which is the node GetPageNode found by name.
                _PageList.Remove(page);
            }
        }

        public void RemoveAllPages()
        {
            if (_PageList != null)
            {
                _PageList.Clear();
            }
        }

        private LinkedListNode<PageNode> GetNode(string name)
        {
            // Linear scan from the head; returns the first node whose definition name equals name,
            // or null after passing the tail.
            LinkedListNode<PageNode> n = _PageList.First;
            while (n != null)
            {
                if (n.Value.Definition.Name == name) break;
                n = n.Next;
            }
            return n;
        }

        public PageNode GetPageNode(string name)
        {
            PageNode node = null;
            LinkedListNode<PageNode> linkedNode = GetNode(name);
            if (linkedNode != null)
            {
                node = linkedNode.Value;
            }
            return node;
        }

        public void AddPageAfter(string after, string name)
        {
            LinkedListNode<PageNode> afterNode = GetNode(after);
            PageNode node = createPageNode(name);

            // Nothing is added if the anchor page is not in the list or the new name has no
            // definition.
            if (afterNode != null && node != null)
            {
                _PageList.AddAfter(afterNode, node);
            }
        }

        public void AddFirst(string name)
        {
            PageNode node = createPageNode(name);

            // A new page is created from its definition; unknown names are skipped.
            if (node != null)
            {
                _PageList.AddFirst(node);
            }

            // The button state resets to ShowNext even when no page was added.
            SetButtonState(MethodPageButtonState.ShowNext);
        }

        // Insert after current page
        public void AddNext(string name)
        {
            // A new page is created from its definition; unknown names are skipped.
            PageNode node = createPageNode(name);

            if (node != null)
            {
                // Must follow a Load: LinkedList.AddAfter throws ArgumentNullException when
                // _CurrentPage is null and InvalidOperationException when that node is no longer
                // in this list.
                _PageList.AddAfter(_CurrentPage, node);
            }
        }

        // Insert before current page
        public void AddBefore(string name)
        {
            PageNode node = createPageNode(name);

            if (node != null)
            {
                // Same precondition as AddNext: _CurrentPage must be a node still in the list.
                _PageList.AddBefore(_CurrentPage, node);
            }
        }



        // Insert before specified page
        public void AddPageBefore(string page, string pagetoAdd)
        {
            LinkedListNode<PageNode> node = GetNode(page);
            if (node != null)
            {
                // Skipped if pagetoAdd has no page definition.
                PageNode pagetoAddNode = createPageNode(pagetoAdd);
                if (pagetoAddNode != null)
                {
                    _PageList.AddBefore(node, pagetoAddNode);
                }
            }
        }



        public void FirstPage()
        {
            // With an empty list nothing loads and the placeholder keeps its content.
            if (_PageList.Count > 0)
            {
                Load(_PageList.First);
            }
        }

        public void GotoPage(string pageName)
        {
        }

        private void Load(LinkedListNode<PageNode> newPage)
        {
            // A null target, such as Previous of the first node, leaves the current page as it is.
            if (newPage == null)
                return;

            // The outgoing page is told to leave before _CurrentPage moves.
            if (_CurrentPage != null && _CurrentPage.Value != null && _CurrentPage.Value.Page != null)
            {
                _CurrentPage.Value.Page.Leave();
            }

            _CurrentPage = newPage;

            // Page is null only on the first visit. The view then comes from the control factory
            // and the page object from the definition's type, or a plain MethodPage. The page is
            // wired to this widget and the controller before Enter runs, and later visits reuse
            // both objects and call ReEnter.
            if (newPage.Value.Page == null)
            {
                newPage.Value.View = Device.ControlFactory.CreateControl(Controller, this, newPage.Value.Definition) as UIElement;

                if (!string.IsNullOrEmpty(newPage.Value.Definition.Type))
                {
                    Type type = Device.TypeLoader.LoadType(newPage.Value.Definition.Type);
                    // The loaded type must implement IMethodPage; otherwise the cast yields null
                    // and the assignments below throw.
                    newPage.Value.Page = LoggedInstance.Create(type, Device.Logger) as IMethodPage;
                }
                else
                {
                    newPage.Value.Page = new MethodPage() as IMethodPage;
                }

                newPage.Value.Page.Wizard = this;

                newPage.Value.Page.Controller = this.Controller;
                newPage.Value.Page.PageDefinition = newPage.Value.Definition;
                newPage.Value.Page.WizardContainer = this;
                newPage.Value.Page.Enter();
            }
            else
            {
                newPage.Value.Page.ReEnter();
            }

            // Only switches to ShowFinish; a page not marked IsLast keeps whatever button state
            // was set before.
            if (newPage.Value.Definition.IsLast)
            {
                SetButtonState(MethodPageButtonState.ShowFinish);
            }

            // If the factory result is not a UIElement, View is null and the placeholder is
            // emptied.
            WidgetPlaceHolder.Content = newPage.Value.View;

        }

        private void LoadLastPage()
        {
            // Prefers an IsLast page already in the list; otherwise every IsLast page in the View
            // definition is appended and the last one appended becomes the target. For example,
            // with list A, B and View A, B, Done (IsLast), Done is appended after B and loaded,
            // showing Finish. If neither yields a page and none was found earlier, Load receives
            // null and does nothing.
            PageNode lastNode = _PageList.Where(p => p.Definition.IsLast).FirstOrDefault();

            if (lastNode != null)
            {
                _MethodCompletePage = _PageList.Find(lastNode);
            }
            else if (MethodWidgetDefinition.View != null)
            {
                foreach (IConfigurationElement child in MethodWidgetDefinition.View.Children)
                {
                    MethodPageDefinition pageDefinition = (MethodPageDefinition)child;

                    if (pageDefinition.IsLast)
                    {
                        PageNode page = createPageNode(pageDefinition.Name);
                        _PageList.AddLast(page);
                        _MethodCompletePage = _PageList.Find(page);
                    }
                }
            }

            Load(_MethodCompletePage);
        }

        public void SetValue(string key, object value)
        {
            // Null values are ignored, so the key keeps its earlier value: SetValue("x", 5) then
            // SetValue("x", null) leaves GetValue("x") returning 5. A non-null value replaces any
            // existing one.
            if (value != null)
            {
                Log.Debug("Method : SetValue key: " + key);
                _TempDictionary[key] = value;
            }
        }

        public object GetValue(string key)
        {
            object value = null;
            // A missing key leaves value null, so a key that was never set also reads as null.
            _TempDictionary.TryGetValue(key, out value);
            return value;
        }

        public void SetButtonState(MethodPageButtonState state)
        {
            // Off the UI thread the change goes through a synchronous Invoke, so the caller
            // returns after the buttons have changed.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action(() => { buttonstate(state); }));
            }
            else
            {
                buttonstate(state);
            }
        }

        private void buttonstate(MethodPageButtonState state)
        {
            // Each state sets visibility and enablement explicitly, except ShowNothing, which only
            // disables Cancel and leaves the rest as before. ShowNextNoFinish shows Next disabled,
            // and ShowFinish hides Back and Next and disables Cancel.
            switch (state)
            {
                case MethodPageButtonState.ShowNext:
                    btnBack.Visibility = Visibility.Collapsed;
                    btnNext.Visibility = Visibility.Visible;
                    btnNext.IsEnabled = true;
                    btnFinish.Visibility = Visibility.Collapsed;
                    btnCancel.Visibility = Visibility.Visible;
                    btnCancel.IsEnabled = true;
                    break;
                case MethodPageButtonState.ShowNextNoFinish:
                    btnBack.Visibility = Visibility.Collapsed;
                    btnNext.Visibility = Visibility.Visible;
                    btnNext.IsEnabled = false;
                    btnFinish.Visibility = Visibility.Collapsed;
                    btnCancel.Visibility = Visibility.Visible;
                    btnCancel.IsEnabled = true;
                    break;
                case MethodPageButtonState.ShowBack:
                    btnBack.Visibility = Visibility.Visible;
                    btnNext.Visibility = Visibility.Visible;
                    btnNext.IsEnabled = true;
                    btnFinish.Visibility = Visibility.Collapsed;
                    btnCancel.Visibility = Visibility.Visible;
                    btnCancel.IsEnabled = true;
                    break;
                case MethodPageButtonState.ShowBackNoNext:
                    btnBack.Visibility = Visibility.Visible;
                    btnNext.Visibility = Visibility.Collapsed;
                    btnNext.IsEnabled = true;
                    btnFinish.Visibility = Visibility.Collapsed;
                    btnCancel.Visibility = Visibility.Visible;
                    btnCancel.IsEnabled = true;
                    break;
                case MethodPageButtonState.ShowFinish:
                    btnBack.Visibility = Visibility.Collapsed;
                    btnNext.Visibility = Visibility.Collapsed;
                    btnFinish.Visibility = Visibility.Visible;
                    btnCancel.Visibility = Visibility.Visible;
                    btnCancel.IsEnabled = false;
                    break;
                case MethodPageButtonState.ShowNothing:
                    btnCancel.IsEnabled = false;
                    break;
                default:
                    break;
            }

        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            // Next stays disabled until the page calls LoadNextCallbackHandler, which blocks
            // repeated clicks while the page works; if no page is loaded it stays disabled.
            btnNext.IsEnabled = false;
            if (_CurrentPage != null && _CurrentPage.Value != null && _CurrentPage.Value.Page != null)
            {
                _CurrentPage.Value.Page.OnNext(LoadNextCallbackHandler);
            }
        }

        public void LoadNextCallbackHandler()
        {
            btnNext.IsEnabled = true;
            // Past the last node the wizard wraps to the first page, which is re-entered rather
            // than recreated.
            if (_CurrentPage.Next != null)
            {
                Load(_CurrentPage.Next);
            }
            else
            {
                if (_PageList != null && _PageList.Count > 0)
                {
                    var firstItem = _PageList.FirstOrDefault();

                    if (firstItem != null)
                    {
                        LinkedListNode<PageNode> newPage = _PageList.Find(firstItem);
                        Load(newPage);
                    }
                }
            }
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            if (_CurrentPage != null && _CurrentPage.Value != null && _CurrentPage.Value.Page != null)
            {
                // OnBack takes no callback, so the move to the previous page happens as soon as it
                // returns.
                _CurrentPage.Value.Page.OnBack();

            }

            Load(_CurrentPage.Previous);
        }

        private void btnFinish_Click(object sender, RoutedEventArgs e)
        {
            if (_CurrentPage != null && _CurrentPage.Value != null && _CurrentPage.Value.Page != null)
            {
                // The page finishes first, then subscribers receive this widget and the current
                // page object.
                _CurrentPage.Value.Page.OnFinish();
            }

            if (_FinishMethodClicked != null)
            {
                _FinishMethodClicked(this, _CurrentPage.Value.Page);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            OnMethodCancel();
        }

        public void OnMethodCancel()
        {
            // With a page loaded, the page decides when or whether to continue by calling
            // LoadCancelCallbackHandler; without one the handler runs at once.
            if (_CurrentPage != null && _CurrentPage.Value != null && _CurrentPage.Value.Page != null)
            {
                _CurrentPage.Value.Page.OnCancel(LoadCancelCallbackHandler);
                return;
            }
            LoadCancelCallbackHandler();
        }

        public void LoadCancelCallbackHandler()
        {
            // There are three outcomes: a custom abort restarts at the first page, IsMethodAborted
            // moves to the next page, and otherwise the method jumps to its last page through
            // LoadLastPage.
            if (_IsCustomMethodAbort)
            {
                if (_PageList != null && _PageList.Count > 0)
                {
                    var firstItem = _PageList.FirstOrDefault();

                    if (firstItem != null)
                    {
                        _CurrentPage = _PageList.Find(firstItem);
                        Load(_CurrentPage);
                    }
                }
            }
            else
            {
                if (IsMethodAborted)
                {
                    Load(_CurrentPage.Next);
                }
                else
                {
                    this.LoadLastPage();
                }
            }
        }

        protected override void Dispose(bool isDisposable)
        {
            if (isDisposable)
            {
                // Detaches the button Click handlers; removing a handler that is not attached has
                // no effect.
                if (this.btnBack != null)
                {
                    this.btnBack.Click -= new System.Windows.RoutedEventHandler(this.btnBack_Click);
                }

                if (this.btnCancel != null)
                {
                    this.btnCancel.Click -= new System.Windows.RoutedEventHandler(this.btnCancel_Click);
                }

                if (this.btnFinish != null)
                {
                    this.btnFinish.Click -= new System.Windows.RoutedEventHandler(this.btnFinish_Click);
                }

                if (this.btnNext != null)
                {
                    this.btnNext.Click -= new System.Windows.RoutedEventHandler(this.btnNext_Click);
                }

                if (_PageList != null)
                {
                    // Disposing each node disposes its page object and, when it is an IControl,
                    // its view.
                    foreach (PageNode node in _PageList)
                    {
                        if (node != null)
                        {
                            node.Dispose();
                        }
                    }
                    _PageList.Clear();
                    _PageList = null;
                }

                if (_TempDictionary != null)
                {
                    // Only values implementing IDisposable are disposed; other values are dropped
                    // with the dictionary.
                    foreach (KeyValuePair<string, object> item in _TempDictionary)
                    {
                        if (item.Value != null)
                        {
                            IDisposable disposable = item.Value as IDisposable;

                            if (disposable != null)
                            {
                                disposable.Dispose();
                            }

                            disposable = null;
                        }
                    }

                    _TempDictionary.Clear();
                    _TempDictionary = null;
                }

                if (Controller != null)
                {
                    // Unregisters this widget's controller from the device.
                    Device.RemoveWidget(Controller);
                }

                // Clearing the placeholder detaches the current page view from the visual tree.
                this.WidgetPlaceHolder.Content = null;

                if (_CurrentPage != null)
                {
                    _CurrentPage = null;
                }

                if (_MethodCompletePage != null)
                {
                    _MethodCompletePage = null;
                }

                if (MethodWidgetDefinition != null)
                {
                    MethodWidgetDefinition = null;
                }
            }

            // The base class is disposed after this widget's own resources.
            base.Dispose(isDisposable);
        }
    }
}
