using UnityEngine;

public static class PlatformQualitySettings {
	// Puts the stunt props back on the mobile shader.
	public static void SetMobileShader()
	{
		foreach (Renderer r in EventManager.SP.stuntObjectsRoot.GetComponentsInChildren<Renderer>())
		{
			r.sharedMaterial.shader = Shader.Find("Mobile/Diffuse");
		}
	}
}
