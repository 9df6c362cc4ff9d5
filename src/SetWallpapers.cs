/*
 * Passes a native plugin the path of a file under TextAssets/Wallpapers to set as the desktop
 * wallpaper.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class SetWallpapers {
	
	[DllImport ("UnitySetWallpaper")]
    static extern void SetDesktopWallpaper(string PATH);
	
	
	public static void Set(string FILENAME)
	{
    	SetDesktopWallpaper(Application.dataPath + "/TextAssets/Wallpapers/" + FILENAME);
	}
}
