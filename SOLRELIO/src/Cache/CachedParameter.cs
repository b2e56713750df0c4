using SOLRELIO.Common;

namespace SOLRELIO.Cache
{
    /// <summary>
    /// Cached value of a cacheable variable, see <see cref="ICachedParameter"/>.
    /// </summary>
    public class CachedParameter : ICachedParameter
    {
        private object _Value;
        private bool _IsValid;

        public CachedParameter(VariableDefinition definition)
        {
            Name = definition.Name;
        }

        public string Name { get; private set; }

        public object Value
        {
            get { return _Value; }
        }

        public bool IsExpired
        {
            get { return !_IsValid; }
        }

        public void Update(object value)
        {
            _Value = value;
            _IsValid = true;
        }

        /// <summary>
        /// Marks the value expired; the value itself is kept.
        /// </summary>
        public void InValidate()
        {
            _IsValid = false;
        }
    }
}
