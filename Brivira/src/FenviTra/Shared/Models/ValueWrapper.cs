/*
 * Boxes a value of any type in a settable Value property.
 */
namespace FenviTra.Shared.Models
{
    public class ValueWrapper<T>
    {
        public ValueWrapper(T value)
        {
            Value = value;
        }

        public T Value { get; set; }
    }
}
