using System;

namespace Mobile.Extensions.Android
{
    /// <summary>
    /// Marks a view property with its layout id; PopulateViewProperties binds by property name, so this is inert.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class BindViewAttribute : Attribute
    {
        public BindViewAttribute(int viewId)
        {
        }
    }
}
