using System;
using System.Diagnostics.CodeAnalysis;

namespace DorveTo.Core.Common.Toolkit.Enum
{
    /// <summary>
    /// Class that holds extensible values for an enum value.
    /// </summary>
    /// <typeparam name="TEnum">The enum type.</typeparam>
    [SuppressMessage("Microsoft.Design", "CA1005:AvoidExcessiveParametersOnGenericTypes", Justification = "This is the simplest, most straightforward design.")]
    internal class EnumValueDescription<TEnum> where TEnum : struct, IConvertible, IComparable, IFormattable
    {
        private readonly TEnum value;
        private readonly string description;
        /// <summary>
        /// This is the only mutable field. Lists that are built once and cached keep whatever
        /// extension data was set on them.
        /// </summary>
        private object extension;

        /// <summary>
        /// Initializes a new instance of the <see cref="EnumValueDescription{TEnum}"/> class.
        /// </summary>
        /// <param name="value">The enum value.</param>
        /// <param name="description">The enum value description.</param>
        /// <exception cref="ArgumentException">If type parameter is not an enum.</exception>
        public EnumValueDescription(TEnum value, string description)
        {
            // The constraints allow any struct that implements these interfaces, so non-enum types
            // are rejected here.
            if (!typeof(TEnum).IsEnum)
            {
                throw new ArgumentException("TEnum must be an enumerated type");
            }

            this.value = value;
            this.description = description;
        }

        /// <summary>
        /// Gets the value of the enum.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        public TEnum Value
        {
            get { return this.value; }
        }

        /// <summary>
        /// Gets the enum value description.
        /// </summary>
        /// <value>
        /// The description which can be, for example, the <see cref="DescriptionAttribute"/>
        /// or <see cref="IResourceKeyInfo.ResourceKey"/>, or <see cref="EnumDescriptionResourceNameAttribute"/>
        /// </value>
        public string Description
        {
            get { return this.description; }
        }

        /// <summary>
        /// Gets or sets arbitrary data stored with this enum value.
        /// </summary>
        /// <value>
        /// The enum extension.
        /// </value>
        public object ExtensionData
        {
            get { return this.extension; }
            set { this.extension = value; }
        }
    }
}
