// Stand-in for the maker's settings framework library (RaltaLia.Settings), written from its callers:
// a settings object exposes each public read/write property as an item with a value, limits,
// visibility, a translated name and a change event, and shows the visible items in a PropertyGrid.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace RaltaLia.Settings
{
    public delegate void SettingsChangedHandler(object sender, SettingEventArgs args);

    public class SettingEventArgs : EventArgs
    {
        public SettingEventArgs(SettingItem setting)
        {
            this.Setting = setting;
        }

        /// <summary>The item whose value changed.</summary>
        public SettingItem Setting { get; }
    }

    /// <summary>
    /// Base of a settings class. Each public read/write property of the derived class becomes an
    /// item, reached by its name through the indexer.
    /// </summary>
    public abstract class Setting : ICustomTypeDescriptor
    {
        private readonly List<SettingItem> items = new List<SettingItem>();
        private readonly Dictionary<string, SettingItem> itemsByName = new Dictionary<string, SettingItem>(StringComparer.Ordinal);

        protected Setting()
        {
            foreach (PropertyInfo property in this.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.GetIndexParameters().Length != 0 || property.GetGetMethod() == null || property.GetSetMethod() == null)
                {
                    continue;
                }
                if (this.itemsByName.ContainsKey(property.Name))
                {
                    continue;
                }
                SettingItem item = new SettingItem(this, property);
                this.items.Add(item);
                this.itemsByName.Add(property.Name, item);
            }
        }

        public SettingItem this[string name]
        {
            get
            {
                SettingItem item;
                if (!this.itemsByName.TryGetValue(name, out item))
                {
                    throw new KeyNotFoundException("No setting named '" + name + "' in " + this.GetType().FullName + ".");
                }
                return item;
            }
        }

        /// <summary>Writes one setting to the device.</summary>
        public abstract void WriteSetting(string name);

        /// <summary>Writes all the settings to the device.</summary>
        public abstract void WriteAllSettings();

        private static readonly Dictionary<string, ResourceManager> resourceManagers = new Dictionary<string, ResourceManager>();

        /// <summary>
        /// Looks the key up in the named resource class (found among the loaded assemblies) at the
        /// current UI culture; gives the key back when the class or the string is not found.
        /// </summary>
        internal static string Translate(string resourceClass, string key)
        {
            ResourceManager manager;
            lock (resourceManagers)
            {
                if (!resourceManagers.TryGetValue(resourceClass, out manager))
                {
                    foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        Type type = assembly.GetType(resourceClass, false);
                        manager = type == null ? null : RaltaLia.Windows.Forms.LVThreadSafe.GetResourceManager(type);
                        if (manager != null)
                        {
                            resourceManagers.Add(resourceClass, manager);
                            break;
                        }
                    }
                }
            }
            try
            {
                return manager?.GetString(key) ?? key;
            }
            catch (MissingManifestResourceException)
            {
                return key;
            }
        }

        private PropertyDescriptorCollection GetVisibleProperties(Attribute[] attributes)
        {
            List<PropertyDescriptor> list = new List<PropertyDescriptor>();
            foreach (SettingItem item in this.items)
            {
                SettingPropertyDescriptor descriptor = new SettingPropertyDescriptor(item);
                if (item.Visible && descriptor.IsBrowsable
                    && (attributes == null || Array.TrueForAll(attributes, a => a == null || descriptor.Attributes.Contains(a))))
                {
                    list.Add(descriptor);
                }
            }
            return new PropertyDescriptorCollection(list.ToArray());
        }

        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties() => this.GetVisibleProperties(null);
        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes) => this.GetVisibleProperties(attributes);
        AttributeCollection ICustomTypeDescriptor.GetAttributes() => TypeDescriptor.GetAttributes(this, true);
        string ICustomTypeDescriptor.GetClassName() => TypeDescriptor.GetClassName(this, true);
        string ICustomTypeDescriptor.GetComponentName() => TypeDescriptor.GetComponentName(this, true);
        TypeConverter ICustomTypeDescriptor.GetConverter() => TypeDescriptor.GetConverter(this, true);
        EventDescriptor ICustomTypeDescriptor.GetDefaultEvent() => TypeDescriptor.GetDefaultEvent(this, true);
        PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty() => TypeDescriptor.GetDefaultProperty(this, true);
        object ICustomTypeDescriptor.GetEditor(Type editorBaseType) => TypeDescriptor.GetEditor(this, editorBaseType, true);
        EventDescriptorCollection ICustomTypeDescriptor.GetEvents() => TypeDescriptor.GetEvents(this, true);
        EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes) => TypeDescriptor.GetEvents(this, attributes, true);
        object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd) => this;
    }

    /// <summary>
    /// One setting: a public read/write property of a settings object.
    /// </summary>
    public class SettingItem
    {
        private readonly Setting owner;
        private readonly PropertyInfo property;
        private readonly TranslationAttribute translation;
        private string displayName;

        internal SettingItem(Setting owner, PropertyInfo property)
        {
            this.owner = owner;
            this.property = property;
            this.translation = (TranslationAttribute)Attribute.GetCustomAttribute(property, typeof(TranslationAttribute));
            ValidationAttribute validation = (ValidationAttribute)Attribute.GetCustomAttribute(property, typeof(ValidationAttribute));
            if (validation != null)
            {
                this.Bottom = validation.Min;
                this.Up = validation.Max;
            }
            this.Visible = true;
        }

        public event SettingsChangedHandler SettingsChanged;

        public string Name => this.property.Name;

        public string PropertyName => this.property.Name;

        internal Type PropertyType => this.property.PropertyType;

        internal PropertyInfo Property => this.property;

        internal Setting Owner => this.owner;

        /// <summary>Lower limit of the value, or null for none.</summary>
        public object Bottom { get; set; }

        /// <summary>Upper limit of the value, or null for none.</summary>
        public object Up { get; set; }

        public bool Visible { get; set; }

        /// <summary>
        /// The value of the property. Setting an equal value does nothing; another value is brought
        /// into Bottom..Up, stored, and SettingsChanged is raised.
        /// </summary>
        public object Value
        {
            get
            {
                return this.property.GetValue(this.owner, null);
            }
            set
            {
                Type type = this.property.PropertyType;
                if (value != null && !type.IsInstanceOfType(value))
                {
                    value = type.IsEnum ? Enum.ToObject(type, value) : Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
                }
                if (object.Equals(this.Value, value))
                {
                    return;
                }
                if (value is IComparable)
                {
                    if (this.Bottom != null)
                    {
                        object bottom = Convert.ChangeType(this.Bottom, type, CultureInfo.InvariantCulture);
                        if (((IComparable)value).CompareTo(bottom) < 0)
                        {
                            value = bottom;
                        }
                    }
                    if (this.Up != null)
                    {
                        object up = Convert.ChangeType(this.Up, type, CultureInfo.InvariantCulture);
                        if (((IComparable)value).CompareTo(up) > 0)
                        {
                            value = up;
                        }
                    }
                }
                this.property.SetValue(this.owner, value, null);
                SettingsChangedHandler handler = this.SettingsChanged;
                if (handler != null)
                {
                    handler(this.owner, new SettingEventArgs(this));
                }
            }
        }

        /// <summary>
        /// The text given to SetDisplayName, else the translated name, else the property name.
        /// </summary>
        public string DisplayName => this.displayName ?? this.Translate(this.translation?.NameKey) ?? this.property.Name;

        public void SetDisplayName(string name) => this.displayName = name;

        /// <summary>The translated category, or null when the property has no Translation attribute.</summary>
        public string Category => this.Translate(this.translation?.CategoryKey);

        private string Translate(string key) => string.IsNullOrEmpty(key) ? null : Setting.Translate(this.translation.ResourceClass, key);
    }

    /// <summary>
    /// Property descriptor of a setting item; reads and writes go through the item's Value.
    /// </summary>
    internal class SettingPropertyDescriptor : PropertyDescriptor
    {
        private readonly SettingItem item;
        private TypeConverter converter;

        public SettingPropertyDescriptor(SettingItem item)
            : base(item.Name, Attribute.GetCustomAttributes(item.Property, true))
        {
            this.item = item;
        }

        public override string DisplayName => this.item.DisplayName;

        public override string Category => this.item.Category ?? base.Category;

        public override Type ComponentType => this.item.Owner.GetType();

        public override Type PropertyType => this.item.PropertyType;

        public override bool IsReadOnly => ((ReadOnlyAttribute)this.Attributes[typeof(ReadOnlyAttribute)]).IsReadOnly;

        public override TypeConverter Converter
        {
            get
            {
                if (this.converter == null)
                {
                    TypeConverterAttribute attribute = (TypeConverterAttribute)this.Attributes[typeof(TypeConverterAttribute)];
                    Type type = attribute == null || string.IsNullOrEmpty(attribute.ConverterTypeName) ? null : Type.GetType(attribute.ConverterTypeName, false);
                    if (type != null && typeof(TypeConverter).IsAssignableFrom(type))
                    {
                        ConstructorInfo withType = type.GetConstructor(new Type[] { typeof(Type) });
                        this.converter = withType != null
                            ? (TypeConverter)withType.Invoke(new object[] { this.PropertyType })
                            : (TypeConverter)Activator.CreateInstance(type);
                    }
                    else
                    {
                        this.converter = TypeDescriptor.GetConverter(this.PropertyType);
                    }
                }
                return this.converter;
            }
        }

        public override object GetValue(object component) => this.item.Value;

        public override void SetValue(object component, object value)
        {
            this.item.Value = value;
            this.OnValueChanged(component, EventArgs.Empty);
        }

        public override bool CanResetValue(object component) => false;

        public override void ResetValue(object component)
        {
        }

        public override bool ShouldSerializeValue(object component) => false;
    }
}
