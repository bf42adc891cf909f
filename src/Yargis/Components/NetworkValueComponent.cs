/*
 * A ValueComponent synchronized as a whole value. GetNetAbsolute serializes Value to a JSON
 * string, and SetNetAbsolute replaces Value by deserializing such a string as T. The constructors
 * only forward to the base.
 */
namespace Yargis.Components
{
	using System.ComponentModel;

	using PlazSharp.Serialization;

	[ 
		ComponentDescriptor(
		ComponentCategory = ComponentCategory.Gameplay, 
        FriendlyName = "Network Value", 
        Description = "Defines a network synchronized value."
    )
	]
	public class NetworkValueComponent<T> :
		ValueComponent<T>,
		ICopyable<IEntityComponent>,
		INetworkAbsoluteComponent {
		public NetworkValueComponent() {
		}

		public NetworkValueComponent(NetworkValueComponent<T> toCopy)
			: base(toCopy) {
		}

		public NetworkValueComponent(string name)
			: base(name) {
		}

		public NetworkValueComponent(string name, T value)
			: base(name, value) {
		}

		public NetworkValueComponent(T value)
			: base(value) {
		}

		public override IEntityComponent Copy() {
			// Returns the same closed generic type, so a copy keeps network synchronization.
			return new NetworkValueComponent<T>(this);
		}

		public string GetNetAbsolute() {
			return JSON.Serialize(this.Value, false);
		}

		public void SetNetAbsolute(string serialized) {
			this.Value = JSON.Deserialize<T>(serialized);
		}
	}
}
