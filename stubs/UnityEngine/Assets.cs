// Stand-in for Unity's assets and effects (Resources, Texture2D, Shader, Material, AudioClip,
// ParticleSystem, Collider): not Unity's code. The game's art and sounds are not here, so Load
// gives a blank placeholder; there is no renderer, so Shader.Find finds nothing.
using System;
using System.Linq;

namespace UnityEngine
{
	public class Texture : Object
	{
	}

	public class Texture2D : Texture
	{
		/// <summary>The image file's bytes (empty for a placeholder).</summary>
		public byte[] bytes = new byte[0];
	}

	public class AudioClip : Object
	{
	}

	public class Shader : Object
	{
		public static Shader Find(string name) { return null; }
	}

	public class Material : Object
	{
		public Material(Shader shader) { }
		public Texture mainTexture;
		public void SetTexture(string propertyName, Texture texture) { }
	}

	public static class Resources
	{
		public static Object Load(string path, Type systemTypeInstance)
		{
			Object placeholder = systemTypeInstance == typeof(AudioClip) ? new AudioClip() : (Object)new Texture2D();
			placeholder.name = path;
			return placeholder;
		}
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		/// <summary>Every live object of the type, inactive ones too.</summary>
		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			return EngineHost.objects.Where(o => !o.destroyed && type.IsInstanceOfType(o)).ToArray<Object>();
		}
	}

	public class ParticleSystem : Component
	{
		public float startSize = 1f;
		// Nothing is drawn here, so the effects have nothing to show.
		public void Play() { }
		public void Play(bool withChildren) { }
		public void Stop() { }
	}

	public class Collider : Component
	{
	}
}
