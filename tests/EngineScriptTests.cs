using System.Reflection;
using UnityEngine;
using Veltalia;
using Xunit;

// The engine stand-in and the scripts keep static state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class EngineScriptTests {
  class TestEffect : ImageEffectBase {
    public Material Material { get { return material; } }
  }

  static TestEffect startedEffect(Shader shader) {
    GameObject camera = new GameObject("Camera");
    camera.AddComponent<Camera>();
    TestEffect effect = camera.AddComponent<TestEffect>();
    effect.shader = shader;
    camera.SendMessage("Start");
    return effect;
  }

  /// <summary>
  /// Each row takes away one condition: the shader, shader support, or image effect support. Any
  /// one of them missing is enough for the effect to turn itself off in Start.
  /// </summary>
  [Theory]
  [InlineData(false, true, true)]
  [InlineData(true, false, true)]
  [InlineData(true, true, false)]
  public void ImageEffectTurnsOffWithoutShaderOrSupport(bool hasShader, bool shaderSupported, bool effectsSupported) {
    Shader shader = hasShader ? Shader.Find("Hidden/Blur") : null;
    // The implicit bool conversion skips the null shader.
    if (shader) shader.isSupported = shaderSupported;
    SystemInfo.supportsImageEffects = effectsSupported;
    try {
      Assert.False(startedEffect(shader).enabled);
    } finally {
      SystemInfo.supportsImageEffects = true;
    }
  }

  [Fact]
  public void ImageEffectMakesItsMaterialOnceAndAnewAfterDisable() {
    Shader shader = Shader.Find("Hidden/Blur");
    TestEffect effect = startedEffect(shader);
    Assert.True(effect.enabled);

    Material material = effect.Material;
    Assert.Same(material, effect.Material);
    Assert.Same(shader, material.shader);
    Assert.Equal(HideFlags.HideAndDontSave, material.hideFlags);

    effect.enabled = false;
    Assert.True(material == null);
    Assert.NotSame(material, effect.Material);
  }

  [Fact]
  public void JobManagerIsCreatedOnceAndFoundAgainAfterQuit() {
    JobManager manager = JobManager.instance;
    Assert.Equal("VeltaliaJobManager", manager.gameObject.name);
    Assert.Same(manager, JobManager.instance);

    // Quit sends OnApplicationQuit, which is expected to clear the cached field. The manager stays
    // live, so instance finds the same one again.
    Application.Quit();
    FieldInfo cached = typeof(JobManager).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static);
    Assert.Null(cached.GetValue(null));
    Assert.Same(manager, JobManager.instance);
  }
}
