/*
 * Builds WPF controls for device definitions by looking up an application DataTemplate keyed by
 * the definition's TypeOf and loading its content. CreateWidget and CreateControl both go through
 * SelectTemplate and LoadContent, then wire the loaded element to its definition, device,
 * container list and controller before calling its Initialize. CreateControl hands off to
 * InitializeControl, which registers the control with its widget and device and then applies the
 * enable and visible rules after Initialize has run. Failures are logged rather than thrown, and
 * the create methods return null when no template or element can be loaded. A static counter hands
 * out tab numbers shared by every factory instance.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Input;
using System.ComponentModel;

using SOLRELIO.Core;
using SOLRELIO.UI;
using SOLRELIO.Network;
using SOLRELIO.Configuration;
using SOLRELIO.Common;

namespace SOLRELIO.Controls
{
    public class DeviceControlFactory : IControlFactory
    {
        /// <summary>
        /// Guards _TabOrder; both fields are static, so one lock and one counter serve all factory
        /// instances.
        /// </summary>
        static object _LockObject = new object();
        /// <summary>
        /// Next tab number to hand out; the first GetTabOrder call in the process gets 10000, the
        /// next 10001, and so on.
        /// </summary>
        static int _TabOrder = (int)10000;

        public int GetTabOrder()
        {
            //This has to be static as different views in the same App needs distinct sets of tab numbers.
            int tabOrder = 0;
            lock (_LockObject)
            {
                // Reading and incrementing happen under one lock, so two threads can never receive
                // the same number.
                tabOrder = _TabOrder++;
            }
            return tabOrder;
        }

        public DeviceControlFactory()
        {
        }

        /// <summary>
        /// Looks up an application resource keyed by the definition's TypeOf. TryFindResource returns
        /// null when the key is missing.
        /// </summary>
        public virtual System.Windows.DataTemplate SelectTemplate(object item)
        {
            // Anything that is null or not an ElementDefinition gets no template.
            if (null != item && item is ElementDefinition)
            {
                ElementDefinition definition = item as ElementDefinition;
                if (null == definition)
                {
                    Log.Error("ElementDefinition is not found");
                    return null;
                }

                return System.Windows.Application.Current.TryFindResource(definition.TypeOf) as DataTemplate;
            }

            return null;
        }

        public IWidget CreateWidget(IDPIContainer solrelioContainer, IDevice context, IContainerControl solrelioContainerControl, ControlDefinition controlDefinition)
        {
            // The definition's TypeOf must name an application resource holding a DataTemplate;
            // otherwise no widget is built.
            DataTemplate dataTemplate = SelectTemplate(controlDefinition);
            if (null == dataTemplate)
            {
                Log.Error(string.Format("ControlFactory::CreateWidget: DataTemplate is not found. Name = {0}, Type = {1}", controlDefinition.Name, controlDefinition.TypeOf));
                return null;
            }

            // Each LoadContent call produces a new element tree, so every widget gets its own
            // instance.
            UIElement content = dataTemplate.LoadContent() as UIElement;
            if (null == content)
            {
                Log.Error(string.Format("ControlFactory::CreateWidget:Failed to load DataTemplate. Name = {0}, Type = {1}", controlDefinition.Name, controlDefinition.TypeOf));
                return null;
            }

            if (content is IControlEx)
            {
                ((IControlEx)content).Container = solrelioContainer;
            }

            if (content is IControl)
            {
                IControl iControl = content as IControl;
                // Definition and Device are set before Initialize because controls read them
                // there; ButtonControl, for example, reads Definition sizes and subscribes to
                // Device.ResourceProvider.
                iControl.Definition = controlDefinition;
                iControl.Device = context;
                if (null != solrelioContainerControl && null != solrelioContainerControl.ControlList)
                {
                    solrelioContainerControl.ControlList.Add(iControl);
                }
                else
                {
                    // A missing container list is only logged; the control is still initialized
                    // and returned.
                    Log.Error("ControlFactory::CreateWidget::Failed to add control to IContainerControl list.");
                }

                iControl.Initialize();
                // The device is given the control's Controller as it stands after Initialize.
                context.AddWidget(iControl.Controller);
                // Yields null if the loaded element implements IControl but not IWidget, even
                // though it has already been added to the list and passed to the device.
                return content as IWidget;
            }
            else
            {
                Log.Error(string.Format("ControlFactory::CreateWidget:Control is not a IControl: Name = {0}, type = {1}", controlDefinition.Name, controlDefinition.TypeOf));
            }

            return null;
        }

        public virtual void ApplyEnableRule(IControl SOLRELIOControl)
        {
            if (null == SOLRELIOControl)
            {
                return;
            }

            if (null == SOLRELIOControl.Definition)
            {
                return;
            }
            
            #region Apply Enable If
            // Precedence from lowest to highest is Definition.Enabled, then Access, then EnableIf.
            // Example: Enabled true with Access "Read" and no EnableIf gives false; a non-blank
            // EnableIf replaces that with the device's feature match result.
            SOLRELIOControl.Enabled = SOLRELIOControl.Definition.Enabled;
            if (!string.IsNullOrEmpty(SOLRELIOControl.Definition.Access))
            {
                // Access is compared case-sensitively; any value other than "Read" or "ReadWrite"
                // keeps the value taken from Definition.Enabled.
                if (SOLRELIOControl.Definition.Access == "Read")
                {
                    SOLRELIOControl.Enabled = false;
                }
                if (SOLRELIOControl.Definition.Access == "ReadWrite")
                {
                    SOLRELIOControl.Enabled = true;
                }
            }

            if (!string.IsNullOrWhiteSpace(SOLRELIOControl.Definition.EnableIf))
            {
                SOLRELIOControl.Enabled = SOLRELIOControl.Device.IsFeatureSetMatch(SOLRELIOControl.Definition.EnableIf);
            }
            #endregion
        }
        public void ApplyVisibleRule(IControl SOLRELIOControl)
        {
            if (null == SOLRELIOControl)
            {
                return;
            }

            if (null == SOLRELIOControl.Definition)
            {
                return;
            }
            
            #region Apply Visible If
            // A non-blank VisibleIf overrides Definition.Visible with the device's feature match.
            SOLRELIOControl.Visible = SOLRELIOControl.Definition.Visible;
            if (!string.IsNullOrWhiteSpace(SOLRELIOControl.Definition.VisibleIf))
            {
                SOLRELIOControl.Visible = SOLRELIOControl.Device.IsFeatureSetMatch(SOLRELIOControl.Definition.VisibleIf);
            }            
            #endregion
        }
        

        public IControl InitializeControl(IControl element, IWidgetController widget, IContainerControl SOLRELIOContainer, ControlDefinition controlDefinition)
        {
            // A null element makes contentEx null, both type checks fail, and null is returned.
            UIElement contentEx = element as UIElement;
            try
            {
                if (contentEx is IControlEx)
                {                   
                    IControlEx controlEx = contentEx as IControlEx;
                    if (null != SOLRELIOContainer)
                    {
                        IControlEx containerEx = SOLRELIOContainer as IControlEx;
                        if (null != containerEx)
                        {
                            // The new control shares the DPI container of its parent container
                            // control.
                            controlEx.Container = containerEx.Container;     
                        }
                    }
                }

                if (contentEx is IControl)
                {
                    IControl SOLRELIOControl = contentEx as IControl;
                    SOLRELIOControl.Definition = controlDefinition;
                    // Controller must be set before Initialize; ButtonControl's Initialize calls
                    // ApplyLabels, which reads Controller.ResourceProvider.
                    SOLRELIOControl.Controller = widget;
                    SOLRELIOControl.Device = widget.Device;
                    // The list is checked by definition name, so a second control with the same
                    // name is not added again.
                    if (null != SOLRELIOContainer && !SOLRELIOContainer.ControlList.Contains(SOLRELIOControl.Definition.Name))
                    {
                        SOLRELIOContainer.ControlList.Add(SOLRELIOControl);
                    }

                    widget.AddControl(SOLRELIOControl);

                    SOLRELIOControl.Initialize();

                    // Registration with the device follows Initialize, and the rules are applied
                    // last so their result replaces any enabled or visible state Initialize set.
                    SOLRELIOControl.Device.RegisterControlWithRule(SOLRELIOControl);

                    ApplyEnableRule(SOLRELIOControl);
                    ApplyVisibleRule(SOLRELIOControl);
                }
            }
            catch (System.Exception ex)
            {
                // A failure anywhere above is only logged; the element, possibly partly wired, is
                // still returned.
                Log.Error(string.Format("Failed to InitializeControl. Name = {0}, Type = {1}", controlDefinition.Name, controlDefinition.TypeOf), ex);
            }

            return contentEx as IControl;
        }

        public IControl CreateControl(IWidgetController widget, IContainerControl solrelioContainer, ControlDefinition controlDefinition)
        {
            try
            {
                DataTemplate dataTemplate = SelectTemplate(controlDefinition);
                if (null == dataTemplate)
                {
                    Log.Error(string.Format("DataTemplate is not found. Name = {0}, Type = {1}", controlDefinition.Name, controlDefinition.TypeOf));
                    return null;
                }

                UIElement content = dataTemplate.LoadContent() as UIElement;
                if (null == content)
                {
                    Log.Error(string.Format("Failed to load DataTemplate. Name = {0}, Type = {1}", controlDefinition.Name, controlDefinition.TypeOf));
                    return null;
                }

                if (content is IContainerControl && null != content)
                {
                    // Continue lets Tab move through the container's children and then on past its
                    // end instead of cycling or stopping inside it.
                    KeyboardNavigation.SetTabNavigation(content, KeyboardNavigationMode.Continue);
                }

                // A loaded element that is not an IControl becomes null here, and
                // InitializeControl then returns null.
                return InitializeControl(content as IControl, widget, solrelioContainer, controlDefinition);                
            }
            catch (Exception ex)
            {
                Log.Error(string.Format("Failed to CreateControl. Name = {0}, Type = {1}", controlDefinition.Name, controlDefinition.TypeOf), ex);
            }

            // Reached only after an exception has been logged.
            return null;
        }
    }
}
