/*******************************************************
# File Name: CurrentPresetFeature.cs
#
# Description:
#          This File creates a class which contains implementation of
#          Feature Properties for the Preset 2 to 6 Enabled features
#*******************************************************
*/

using System;
using SOLRELIO.Feature;
using SOLRELIO.Common;
using SOLRELIO.Network;
using SOLRELIO.Util;
using SOLRELIO.Data;
using SOLRELIO.Client;

namespace SOLRELIO.DTM5700BL
{
    class CurrentPresetFeature :FeatureBase
    {
        /// <summary>
        /// Each preset flag stays false until a value is read or a change event arrives.
        /// </summary>
        bool preset2;
        bool preset3;
        bool preset4;
        bool preset5;
        bool preset6;

        public CurrentPresetFeature(string name, string value, ClientFDADevice device, ILogger logger)
            :base( name, device, logger)
        {
        }
        /// <summary>
        /// Read only starts the request and returns. The flags, the subscriptions and the
        /// initialized state are all set later, when the read callback runs, and if it never runs
        /// none of them happen.
        /// </summary>
        public override void Read()
        {
            // Without a device, Read leaves the feature uninitialized and raises no initialized
            // event.
            if (_Device == null)
                return;

            // The five item names here must match the keys looked up in the result collection and
            // the variable names passed to GetOrCreateVariable, so renaming a preset means
            // changing all three places.
            ItemCollection itemList = new ItemCollection();
            itemList.Add(new Item("Preset2"));
            itemList.Add(new Item("Preset3"));
            itemList.Add(new Item("Preset4"));
            itemList.Add(new Item("Preset5"));
            itemList.Add(new Item("Preset6"));


            // Unlike the other features, the preset variables are subscribed to inside the read
            // callback, so no cached value is applied until the read has returned.
            _Device.ReadAsync(new OperationContext { Priority = 0 }, itemList,
            delegate(ReadResponse readResponse)
            {
                // The flags are updated only if all five values are non-null, so one missing
                // preset leaves all five unchanged from this response.
                if (readResponse != null &&
                    readResponse.ResultCollection != null &&
                    readResponse.ResultCollection["Preset2"].Value != null &&
                    readResponse.ResultCollection["Preset3"].Value != null &&
                    readResponse.ResultCollection["Preset4"].Value != null &&
                    readResponse.ResultCollection["Preset5"].Value != null &&
                    readResponse.ResultCollection["Preset6"].Value != null)
                {
                    // Convert.ToBoolean maps a numeric value such as 2 to true and 0 to false, and
                    // maps a string only when it reads as True or False. Any other string throws
                    // inside the callback, before the subscriptions below are made.
                    preset2 = Convert.ToBoolean(readResponse.ResultCollection["Preset2"].Value);
                    preset3 = Convert.ToBoolean(readResponse.ResultCollection["Preset3"].Value);
                    preset4 = Convert.ToBoolean(readResponse.ResultCollection["Preset4"].Value);
                    preset5 = Convert.ToBoolean(readResponse.ResultCollection["Preset5"].Value);
                    preset6 = Convert.ToBoolean(readResponse.ResultCollection["Preset6"].Value);
                }

                // Cached variable values then override the read results. Each preset that has a
                // cached variable is set to that variable's value.
                IVariable Preset2Container = _Device.GetOrCreateVariable("Preset2");
                // A null container skips both the cached override and the subscription for that
                // preset, so its flag keeps the value from the read and never follows change
                // events.
                if (Preset2Container != null)
                {
                    // A container with no value yet still gets its handler below, so a later
                    // change event can still set the flag.
                    if (Preset2Container.Value != null)
                    {
                        preset2 = Convert.ToBoolean(Preset2Container.Value);
                    }

                    // Read() subscribes again on every call. Calling it twice adds a second
                    // handler to each variable.
                    Preset2Container.ValueChanged += new ValueChangedDelegate(preset2Container_ValueChanged);
                }

                // Preset3 through Preset6 repeat the Preset2 steps one by one, each touching only
                // its own flag and its own handler.
                IVariable Preset3Container = _Device.GetOrCreateVariable("Preset3");
                if (Preset3Container != null)
                {
                    if (Preset3Container.Value != null)
                    {
                        preset3 = Convert.ToBoolean(Preset3Container.Value);
                    }

                    Preset3Container.ValueChanged += new ValueChangedDelegate(preset3_ValueChanged);
                }

                IVariable Preset4Container = _Device.GetOrCreateVariable("Preset4");
                if (Preset4Container != null)
                {
                    if (Preset4Container.Value != null)
                    {
                        preset4 = Convert.ToBoolean(Preset4Container.Value);
                    }

                    Preset4Container.ValueChanged += new ValueChangedDelegate(preset4Container_ValueChanged);
                }
                IVariable Preset5Container = _Device.GetOrCreateVariable("Preset5");
                if (Preset5Container != null)
                {
                    if (Preset5Container.Value != null)
                    {
                        preset5 = Convert.ToBoolean(Preset5Container.Value);
                    }

                    Preset5Container.ValueChanged += new ValueChangedDelegate(preset5Container_ValueChanged);
                }
                IVariable Preset6Container = _Device.GetOrCreateVariable("Preset6");
                if (Preset6Container != null)
                {
                    if (Preset6Container.Value != null)
                    {
                        preset6 = Convert.ToBoolean(Preset6Container.Value);
                    }

                    Preset6Container.ValueChanged += new ValueChangedDelegate(preset6Container_ValueChanged);
                }

                // Initialization is signalled only after all five flags have their read and cached
                // values and all handlers are attached, so listeners reacting to it can query
                // IsFeatureEnabled at once.
                _IsInitialized = true;
                OnFeatureInitialized(_Name);
            });
        }

        /// <summary>
        /// Each handler writes only its own flag. A null args or null value leaves the last flag
        /// unchanged instead of resetting it to false.
        /// </summary>
        void preset2Container_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (args != null && args.Value != null)
            {
                preset2 = Convert.ToBoolean(args.Value);
            }
        }
        /// <summary>
        /// This handler is the one attached to the Preset3 variable in Read.
        /// </summary>
        void preset3_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (args != null && args.Value != null)
            {
                preset3 = Convert.ToBoolean(args.Value);
            }
        }

        void preset4Container_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (args != null && args.Value != null)
            {
                preset4 = Convert.ToBoolean(args.Value);
            }
        }

        void preset5Container_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (args != null && args.Value != null)
            {
                preset5 = Convert.ToBoolean(args.Value);
            }
        }

        void preset6Container_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (args != null && args.Value != null)
            {
                preset6 = Convert.ToBoolean(args.Value);
            }
        }
        /// <summary>
        /// A name that is not listed, or a preset whose flag is false, gives false.
        /// </summary>
        public override bool IsFeatureEnabled(string name)
        {
            bool result = false;
            // The names are compared with ordinal, case-sensitive equality, so "ispreset2enabled"
            // returns false. For "IsPreset4Enabled" with preset4 false, the first two branches
            // fail on the name, the third fails on the flag, the rest fail on the name, and the
            // else gives false.
            if (name == "IsPreset2Enabled" && preset2 == true)
            {
                result = true;
            }
            else if (name == "IsPreset3Enabled" && preset3 == true)
            {
                result = true;

            }
            else if (name == "IsPreset4Enabled" && preset4 == true)
            {
                result = true;
            }
            else if (name == "IsPreset5Enabled" && preset5 == true)
            {
                result = true;
            }
            else if (name == "IsPreset6Enabled" && preset6 == true)
            {
                result = true;
            }
            else {
                result = false;
            }
            // The result depends only on the stored flags and makes no device call, so it is false
            // for every name until Read's callback or a change event sets a flag.
            return result;
        }

    }
}
