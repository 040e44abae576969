// Stand-in for the [Reactive] attribute of ReactiveUI.Fody, whose package is not served here. It only marks
// the properties; PropertyChanged.Fody weaves their change notification (Rpd.ReadOnlyApp/FodyWeavers.xml).

namespace ReactiveUI.Fody.Helpers {
	[AttributeUsage(AttributeTargets.Property)]
	public class ReactiveAttribute : Attribute {
	}
}
