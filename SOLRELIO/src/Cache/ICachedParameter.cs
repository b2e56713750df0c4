namespace SOLRELIO.Cache
{
    /// <summary>
    /// The cached value of one device parameter. It is expired until a value is stored and again
    /// after InValidate; an expired value is read from the device.
    /// </summary>
    public interface ICachedParameter
    {
        string Name { get; }

        object Value { get; }

        bool IsExpired { get; }

        void Update(object value);

        void InValidate();
    }
}
