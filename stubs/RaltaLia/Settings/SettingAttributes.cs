// Stand-in for the maker's settings framework library (RaltaLia.Settings), written from its callers:
// the attributes a settings class puts on its properties.
using System;

namespace RaltaLia.Settings
{
    /// <summary>
    /// Names the resource class and the keys that give a setting its category, name and description.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class TranslationAttribute : Attribute
    {
        public TranslationAttribute(string resourceClass, int order, string categoryKey, string nameKey, string descriptionKey)
        {
            this.ResourceClass = resourceClass;
            this.Order = order;
            this.CategoryKey = categoryKey;
            this.NameKey = nameKey;
            this.DescriptionKey = descriptionKey;
        }

        /// <summary>Full name of the generated resource class.</summary>
        public string ResourceClass { get; }

        public int Order { get; }

        public string CategoryKey { get; }

        public string NameKey { get; }

        public string DescriptionKey { get; }
    }

    /// <summary>
    /// Gives the range and display format of a numeric setting.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ValidationAttribute : Attribute
    {
        public ValidationAttribute(Type type, float min, float max, string format, bool flag)
        {
            this.Type = type;
            this.Min = min;
            this.Max = max;
            this.Format = format;
            this.Flag = flag;
        }

        public Type Type { get; }

        public float Min { get; }

        public float Max { get; }

        public string Format { get; }

        /// <summary>Last constructor argument; the callers always pass false.</summary>
        public bool Flag { get; }
    }

    /// <summary>
    /// Gives the big and small steps of a numeric setting.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class StepAttribute : Attribute
    {
        public StepAttribute(float big, float small)
        {
            this.Big = big;
            this.Small = small;
        }

        public float Big { get; }

        public float Small { get; }
    }
}
