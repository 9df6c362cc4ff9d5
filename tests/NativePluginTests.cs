/*
 * Calls the cursor and wallpaper plugin wrappers with a blank image taken from the data folder;
 * each test passes by not throwing.
 */
using System.IO;
using UnityEngine;
using Xunit;

// A missing plugin library or a wrong entry point throws here.
public class NativePluginTests {
  [Fact]
  public void HardwareCursorIsAddedAndSetThroughThePlugin() {
    // The image must be in the cursor folder, since Add is given only its file name.
    Assert.True(File.Exists(Application.dataPath + "/StreamingAssets/Cursors/blank.png"));
    HardwareCursor.InitHWCursors();
    HardwareCursor.Add("blank", "blank.png");
    HardwareCursor.SetHWCursor("blank");
  }

  [Fact]
  public void WallpaperIsHandedToThePlugin() {
    // The wallpaper is likewise named by its file name alone within its own folder.
    Assert.True(File.Exists(Application.dataPath + "/TextAssets/Wallpapers/blank.png"));
    SetWallpapers.Set("blank.png");
  }
}
