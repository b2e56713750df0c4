/*
 * Base class for a wizard page that, on Enter, reads subscription and mediator definitions from
 * its page definition, registers each one with the controller and keeps them in two lists. Leave
 * unsubscribes and unregisters everything in those lists, and ReEnter registers the same objects
 * again, so the lists stay filled until Dispose disposes every item and drops all references. The
 * navigation hooks are virtual and either do nothing or call back at once, for derived pages to
 * override. Controller must be a MethodWidgetController, because every subscribe and register call
 * casts it to that type.
 */
using System;
using System.Collections.Generic;

using SOLRELIO.Common;
using SOLRELIO.Client;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.Controls
{
    public class MethodPage :  IMethodPage, IDisposable
    {
        #region Properties and Variables

        /// <summary>
        /// Filled by Enter and kept through Leave and ReEnter; both lists are null after Dispose,
        /// so Leave or ReEnter then throws. Calling Enter twice adds a second set of subscriptions
        /// and mediators.
        /// </summary>
        private List<IDeviceDataSubscription> _PageSubscriptions = null;
        private List<IWidgetMediator> _PageMediators = null;

        public IWizard Wizard { get; set; }

        public IWidgetController Controller { get; set; }

        public MethodPageDefinition PageDefinition { get; set; }

        public IWizardContainer WizardContainer { get; set; }

        /// <summary>
        /// The logger the page was built with, as its part passes it: an NLog.Logger (pages of the
        /// NLog family) or an ILogger (the others); each page calls it as the type it knows.
        /// </summary>
        protected dynamic _Log;

        #endregion Properties and Variables

        #region Begin IMethodPage

        public MethodPage()
        {
            _PageSubscriptions = new List<IDeviceDataSubscription>();
            _PageMediators = new List<IWidgetMediator>();
        }

        public MethodPage(ILogger logger)
            : this()
        {
            _Log = logger;
        }

        public MethodPage(NLog.Logger logger)
            : this()
        {
            _Log = logger;
        }

        /// <summary>
        /// Subscriptions are set up before mediators; Controller and PageDefinition must be
        /// assigned first, and a null PageDefinition makes both steps do nothing.
        /// </summary>
        public virtual void Enter()
        {
            //Setup subscriptions
            InitializeMethodPageSubscriptions();

            //Setup Mediators
            InitializeMethodPageMediators();
        }

        public virtual void Leave()
        {
            // Items stay in the lists after unsubscribing, so ReEnter can register the same
            // instances again without rebuilding them from the definition.
            foreach (IDeviceDataSubscription subscrip in _PageSubscriptions)
            {
                MethodWidgetController controller = (MethodWidgetController)Controller;
                controller.UnSubscribe(subscrip);
            }
            foreach (IWidgetMediator mediator in _PageMediators)
            {
                MethodWidgetController controller = (MethodWidgetController)Controller;
                controller.UnRegisterMediator(mediator);
            }
        }

        public virtual void ReEnter()
        {
            foreach (IDeviceDataSubscription subscrip in _PageSubscriptions)
            {
                MethodWidgetController controller = (MethodWidgetController)Controller;
                controller.Subscribe(subscrip);
            }
            foreach (IWidgetMediator mediator in _PageMediators)
            {
                MethodWidgetController controller = (MethodWidgetController)Controller;
                controller.RegisterMediator(mediator);
            }
        }

        public virtual void OnNext(LoadNextCallback callback)
        {
            // By default navigation continues at once; an override can hold the callback until its
            // own work is done.
            callback(); 
        }

        public virtual void OnBack()
        {
        }

        public virtual void OnCancel()
        {
        }

        /// <summary>
        /// The base page lets the cancel go on at once only for a page that doesn't handle it here
        /// itself: a page that overrides this sets its cancel path and calls back on its own.
        /// </summary>
        public virtual void OnCancel(LoadCancelCallback callback)
        {
            // The parameterless OnCancel runs first in every case. For example, a subclass that
            // overrides only OnCancel() still gets the callback, but an override of this overload
            // that calls base.OnCancel(callback) does not, because GetType() is then the subclass
            // and it must invoke the callback itself.
            OnCancel();
            if (GetType().GetMethod("OnCancel", new[] { typeof(LoadCancelCallback) }).DeclaringType == typeof(MethodPage))
            {
                callback();
            }
        }

        public virtual void OnFinish()
        {
        }

        public virtual void WidgetClosing()
        {
        }

        public virtual void GetFlow(GenericCallback callback)
        {
        }
        #endregion Begin IMethodPage

        #region Private Functions

        private void InitializeMethodPageMediators()
        {
            // Only a Mediators element that is a WidgetMediatorsDefinition is used, and children
            // of other types are skipped; the controller builds each mediator from its definition
            // and returns it for the list.
            if (PageDefinition == null) return;
            if (PageDefinition.ContainsElement("Mediators"))
            {
                WidgetMediatorsDefinition mediatorsDefinition = PageDefinition.GetElement("Mediators") as WidgetMediatorsDefinition;
                if (mediatorsDefinition == null) return;
                foreach (SOLRELIO.Configuration.IConfigurationElement mediatorDefiniton in mediatorsDefinition.Children)
                {
                    WidgetMediatorDefinition weMediatorDef = mediatorDefiniton as WidgetMediatorDefinition;
                    if (weMediatorDef == null) continue;
                    MethodWidgetController controller = (MethodWidgetController)Controller;
                    IWidgetMediator widgetMediator = controller.RegisterMediator(weMediatorDef);
                    _PageMediators.Add(widgetMediator);
                }
            }
        }

        private void InitializeMethodPageSubscriptions()
        {
            if (PageDefinition == null) return;
            if (PageDefinition.ContainsElement("subscriptions"))
            {
                SubscriptionCollctionDefinition subsDefn = PageDefinition.GetElement("subscriptions") as SubscriptionCollctionDefinition;
                if (subsDefn == null) return;
                foreach(SOLRELIO.Configuration.IConfigurationElement defn in subsDefn.Children)
                {
                    SubscriptionDefinition subDefn = defn as SubscriptionDefinition;
                    if (subDefn == null) continue;
                    // CreateSubscription is called through the interface; only Subscribe needs the
                    // MethodWidgetController cast.
                    IDeviceDataSubscription subscription = Controller.CreateSubscription(subDefn);
                    MethodWidgetController controller = (MethodWidgetController)Controller;
                    controller.Subscribe(subscription);
                    _PageSubscriptions.Add(subscription);
                }
            }
        }

        #endregion Private Functions

        #region Dispose

        public void Dispose()
        {
            Dispose(true); GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Every subscription and mediator is disposed here without being unsubscribed or
        /// unregistered from the controller; that happens only in Leave.
        /// </summary>
        private void Dispose(bool disposable)
        {
            if (disposable == true)
            {
                if (_PageSubscriptions != null)
                {
                    foreach (SOLRELIO.Client.IDeviceDataSubscription item in _PageSubscriptions)
                    {
                        if (item != null) { item.Dispose(); }
                    }
                    _PageSubscriptions.Clear();
                    _PageSubscriptions = null;
                }
                if (_PageMediators != null)
                {
                    foreach (IWidgetMediator item in _PageMediators)
                    {
                        if (item != null) { item.Dispose(); }
                    }
                    _PageMediators.Clear();
                    _PageMediators = null;
                }
                // Clearing these references makes a later Enter find no definition and a later
                // Leave or ReEnter throw.
                Wizard = null;
                Controller = null;
                PageDefinition = null;
                WizardContainer = null;
            }
        }

        #endregion Dispose
    }
}
