/*
 * Gives static code one MonoBehaviour to run coroutines on: instance returns a JobManager already
 * in the scene, or else creates one on a new object.
 */
using UnityEngine;

namespace Veltalia {
  public class JobManager : MonoBehaviour {
    private static JobManager _instance = null;
    public static JobManager instance {
      get {
        if (!_instance) {
          _instance = FindObjectOfType(typeof(JobManager)) as JobManager;
          if (!_instance) {
            GameObject gameObj = new GameObject("VeltaliaJobManager");
            // DontDestroyOnLoad keeps the created object, and coroutines started on it, alive
            // across scene loads.
            DontDestroyOnLoad(gameObj);
            _instance = gameObj.AddComponent<JobManager>();
          }
        }
        return _instance;
      }
    }

    void OnApplicationQuit() {
      _instance = null;
    }
  } // Class JobManager
} // Namespace Veltalia
