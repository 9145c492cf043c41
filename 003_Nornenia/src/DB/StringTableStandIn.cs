namespace A
{
	/// <summary>
	/// Stand-in for the obfuscated string table that NorneniaDBCommand's script texts are read from. The texts are
	/// hidden on purpose and are not recovered here: every id gives an empty string.
	/// </summary>
	internal static class c5fa62ee6cfe6927ab054052ec9b4745c
	{
		internal static string c693ba16b3bc0f773b644f243e543af47(int id) => string.Empty;
	}
}
