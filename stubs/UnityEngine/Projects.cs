//stand-in for the Unity engine: the members the project save and load use
using System.Linq;

namespace UnityEngine
{
	public partial class GameObject
	{
		public T[] GetComponents<T>()
		{
			return components.OfType<T>().ToArray();
		}
	}
}
