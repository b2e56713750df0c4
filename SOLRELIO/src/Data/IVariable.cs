using System;

namespace SOLRELIO.Data
{
    /// <summary>
    /// A named device value kept by the device; it raises ValueChanged when the value changes.
    /// </summary>
    public interface IVariable : IDisposable
    {
        string Name { get; }

        object Value { get; }

        event ValueChangedDelegate ValueChanged;

        void Initialize();

        void UpdateValue(object value);

        void UpdateValue(ItemValueResult valueResult);

        void FireValueChanged();

        void Close();
    }
}
