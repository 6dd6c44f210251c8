using UnityEngine.SceneManagement;
using System.Collections;
using UnityEngine;

/*
 * ===================== [ Splash Screen]=====================
 *triggers a Async Scene load when this scene is first hit and shows a visual indicator that the gmae is loading
 */
public class Splash : MonoBehaviour {
    [SerializeField] private Spinner spinner;
    void Start() {
        spinner.Spin();
        StartCoroutine(AsynchronousLoad("Main"));
    }

    /* Initialier to begin loading the Main scene asynchronosouly, by default show the scene once loaded */
    IEnumerator AsynchronousLoad(string scene) {
        // Waiting one frame lets Start return and the splash with its spinner render before
        // loading begins.
        yield return null;

        // "Main" must be in the build's scene list. The default single mode unloads the splash
        // scene once loading finishes.
        AsyncOperation ao = SceneManager.LoadSceneAsync(scene);

        while (!ao.isDone) {
            yield return null;
        }
    }
}
