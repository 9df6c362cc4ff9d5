// Stand-in for the Unity engine, which is not on these machines: only the members the game's scripts
// call, and what the engine itself does to them (object lifetime, messages sent by name, coroutines).
// It loads no scenes and renders nothing; its state answers for this machine, and a test may set it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace UnityEngine {
  public class Object {
    // The live objects, in the order they were made; a destroyed object leaves the list.
    internal static readonly List<Object> live = new List<Object>();
    private bool _destroyed;

    public string name { get; set; }
    public HideFlags hideFlags { get; set; }

    public Object() {
      live.Add(this);
    }

    // As in Unity, a destroyed object compares equal to null and converts to false.
    public static bool operator ==(Object a, Object b) {
      bool aIsNull = (object)a == null || a._destroyed;
      bool bIsNull = (object)b == null || b._destroyed;
      return aIsNull || bIsNull ? aIsNull && bIsNull : ReferenceEquals(a, b);
    }

    public static bool operator !=(Object a, Object b) {
      return !(a == b);
    }

    public static implicit operator bool(Object obj) {
      return obj != null;
    }

    public override bool Equals(object other) {
      return this == other as Object;
    }

    public override int GetHashCode() {
      return base.GetHashCode();
    }

    public static void DestroyImmediate(Object obj) {
      if (obj) {
        obj._destroyed = true;
        live.Remove(obj);
      }
    }

    public static Object FindObjectOfType(Type type) {
      return live.Find(type.IsInstanceOfType);
    }

    // The stand-in loads no scenes, so every object already outlives scene loads.
    public static void DontDestroyOnLoad(Object target) {
    }
  }

  public class GameObject : Object {
    private readonly List<Component> _components = new List<Component>();

    public GameObject(string name) {
      this.name = name;
    }

    public T AddComponent<T>() where T : Component, new() {
      T component = new T();
      component.gameObject = this;
      _components.Add(component);
      return component;
    }

    public void SendMessage(string methodName) {
      foreach (Component component in _components.ToArray()) {
        component.Receive(methodName);
      }
    }
  }

  public class Component : Object {
    public GameObject gameObject { get; internal set; }

    // Calls the named method without arguments, public or not, as the engine sends its messages.
    internal void Receive(string methodName) {
      for (Type type = GetType(); type != null; type = type.BaseType) {
        MethodInfo method = type.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public |
          BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
        if (method != null) {
          method.Invoke(this, null);
          return;
        }
      }
    }
  }

  public class Behaviour : Component {
    private bool _enabled = true;

    public bool enabled {
      get { return _enabled; }
      set {
        bool wasEnabled = _enabled;
        _enabled = value;
        if (wasEnabled && !value) {
          Receive("OnDisable");
        }
      }
    }
  }

  public class MonoBehaviour : Behaviour {
    // Runs the routine to its end at once, waiting for each WWW it yields to finish.
    public void StartCoroutine(IEnumerator routine) {
      while (routine.MoveNext()) {
        WWW www = routine.Current as WWW;
        if (www != null) {
          www.Wait();
        }
      }
    }
  }

  public class Camera : Behaviour {
  }

  public class Shader : Object {
    // Nothing is rendered here, so a shader runs unless a test says it does not.
    public bool isSupported { get; set; } = true;

    public static Shader Find(string name) {
      Shader shader = new Shader();
      shader.name = name;
      return shader;
    }
  }

  public class Material : Object {
    public Shader shader { get; set; }

    public Material(Shader shader) {
      this.shader = shader;
    }
  }

  public enum HideFlags {
    None = 0,
    HideAndDontSave = 61
  }

  public static class SystemInfo {
    public static bool supportsImageEffects { get; set; } = true;

    public static string operatingSystem {
      get { return RuntimeInformation.OSDescription; }
    }
  }

  [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
  public sealed class RequireComponent : Attribute {
    public RequireComponent(Type requiredComponent) {
    }
  }

  public sealed class AddComponentMenu : Attribute {
    public AddComponentMenu(string menuName) {
    }
  }

  public enum RuntimePlatform {
    OSXEditor,
    OSXPlayer,
    WindowsPlayer,
    WindowsEditor,
    IPhonePlayer,
    Android
  }

  public enum NetworkReachability {
    NotReachable,
    ReachableViaLocalAreaNetwork
  }

  public static class Application {
    // The game's data folder: the repo's Assets folder, which the build copies beside the program.
    public static string dataPath {
      get { return Path.Combine(AppContext.BaseDirectory, "Assets"); }
    }

    public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsEditor;

    public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

    // Sends OnApplicationQuit to the live behaviours; the process itself goes on.
    public static void Quit() {
      foreach (Object obj in Object.live.ToArray()) {
        MonoBehaviour behaviour = obj as MonoBehaviour;
        if (behaviour != null) {
          behaviour.Receive("OnApplicationQuit");
        }
      }
    }
  }

  public static class Debug {
    public static void Log(object message) {
      Console.WriteLine(message);
    }

    public static void LogWarning(object message) {
      Console.WriteLine("Warning: " + message);
    }

    public static void LogError(object message) {
      Console.WriteLine("Error: " + message);
    }
  }
}
