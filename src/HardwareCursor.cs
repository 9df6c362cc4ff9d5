/*
 * Wraps a native cursor plugin; Add turns a file name into a path under the data folder's
 * StreamingAssets/Cursors before registering it under a name.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class HardwareCursor : MonoBehaviour {

	[DllImport ("UnityHWCursors")]
    public static extern void InitHWCursors();

	[DllImport ("UnityHWCursors")]
    static extern void AddCursor(string NAME, string PATH);

	[DllImport ("UnityHWCursors")]
    public static extern void SetHWCursor(string NAME);
	
	public static void Add(string NAME, string FILENAME)
	{
    	AddCursor(NAME, Application.dataPath + "/StreamingAssets/Cursors/" + FILENAME);
	}
}
