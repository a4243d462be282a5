// Stand-in for Android.Util (Mono.Android): the attribute set handed to view constructors and the screen metrics.
namespace Android.Util
{
	public interface IAttributeSet
	{
		string GetAttributeValue(string namespaceUri, string name);
	}

	public class DisplayMetrics
	{
		public float Density { get; set; } = 1f;
	}
}
