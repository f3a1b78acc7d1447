// Stands in for Unity's UnityEngine.CharacterJoint: a physics joint; only looked up, never simulated.
namespace UnityEngine
{
	public class CharacterJoint : Component
	{
	}
}
