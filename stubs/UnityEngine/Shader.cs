// Stands in for Unity's UnityEngine.Shader: a named shader; nothing compiles or runs it.
namespace UnityEngine
{
	public class Shader : Object
	{
		/// <summary>
		/// A shader of that name (always found).
		/// </summary>
		public static Shader Find(string name)
		{
			return new Shader { name = name };
		}
	}
}
