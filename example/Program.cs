// Plays the host's part: calls each of the scripts' jobs once, as a game would.
using System;
using System.Collections.Generic;
using UnityEngine;
using Veltalia;

public static class Program {
  public static void Main() {
    GameObject camera = new GameObject("Main Camera");
    camera.AddComponent<Camera>();
    // The shader is set before Start is sent, since the tests show that the effect turns itself
    // off in Start when it has none.
    ImageEffectBase effect = camera.AddComponent<ImageEffectBase>();
    effect.shader = Shader.Find("Hidden/Blur");
    camera.SendMessage("Start");
    Console.WriteLine("Image effect enabled after Start: " + effect.enabled);

    HardwareCursor.InitHWCursors();
    HardwareCursor.Add("blank", "blank.png");
    HardwareCursor.SetHWCursor("blank");

    SetWallpapers.Set("blank.png");

    // generatePlayerId gives a version 4 UUID, which is the only id format that init accepts.
    HogAnalytics.init("Example", "1.0", HogAnalytics.generatePlayerId(), "UA-00000000-1", true);
    HogAnalytics.startSession("Normal");
    HogAnalytics.startScene("Attic", "Normal");
    HogAnalytics.useHint("Attic", "Lantern");
    HogAnalytics.endScene("Attic", "Normal", true);
    // Gives one item hit per entry, then a transaction hit whose total here is 0.99 + 4.99 = 5.98.
    HogAnalytics.purchase("T-1", "USD", new List<HogAnalytics.StoreItem> {
      new HogAnalytics.StoreItem { name = "Hint pack", category = "Hints", sku = "hints-5", price = 0.99m },
      new HogAnalytics.StoreItem { name = "Bonus chapter", category = "Story", sku = "bonus-1", price = 4.99m }
    });
    HogAnalytics.endSession();

    // Sends OnApplicationQuit to live behaviours; Main then returns normally.
    Application.Quit();
  }
}
