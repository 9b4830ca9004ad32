/*
 * Holds a property's type and an untyped value, and the generic subclass adds a typed view over
 * the same stored object.
 */
using DorveTo.Core.Common.Domain.Project;

namespace DorveTo.Core.Common.Domain.Property
{
    internal abstract class ItemProperty
    {
        private readonly PropertyType propertyType;

        private object value;
        
        public ItemProperty(PropertyType propertyType)
        {
            this.propertyType = propertyType;
        }

        public PropertyType PropertyType => propertyType;

        public object Value
        {
            get => value;
            set => this.value = value;
        }
    }

    internal class ItemProperty<T> : ItemProperty
    {
        public ItemProperty(PropertyType propertyType, T value) : base(propertyType)
        {
            Value = value;
        }
        
        /// <summary>
        /// Hides rather than overrides the base Value: reads through an ItemProperty reference
        /// return object, and a stored value of another type makes this getter throw
        /// InvalidCastException.
        /// </summary>
        public new T Value
        {
            get => (T)base.Value;
            set => base.Value = value;
        }
    }
}
