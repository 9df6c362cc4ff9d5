/* Stand-in for the native plugin UnitySetWallpaper, which sets the desktop's wallpaper: the desktop
   is not rebuilt. It checks the picture and says on the console which wallpaper is now set. */
#include <stdio.h>

void SetDesktopWallpaper(const char *path) {
  FILE *file = fopen(path, "rb");
  if (file) {
    fclose(file);
    printf("UnitySetWallpaper: wallpaper now set to %s\n", path);
  } else {
    printf("UnitySetWallpaper: wallpaper not set, %s is missing\n", path);
  }
  fflush(stdout);
}
