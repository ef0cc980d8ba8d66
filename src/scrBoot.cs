/*
 * Makes this object bob and sway using two animation curves. StartBoot loads the "Startup"
 * Addressables scene in a coroutine, with activation held back until the load finishes, and then
 * activates it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;

public class scrBoot : MonoBehaviour
{
    public AnimationCurve curveJump, curveSway;
    public Vector3 homePos;

    void Start()
    {
        homePos = transform.localPosition;
        // PingPong makes each curve play forward and then backward past its last key, so the
        // motion repeats.
        curveJump.postWrapMode = WrapMode.PingPong;
        curveSway.postWrapMode = WrapMode.PingPong;
    }

    public void StartBoot() {
        StartCoroutine("LoadNewScene");
    }

    void Update()
    {
        float t = Time.time * 2f;

        // The jump curve is scaled to 48 units of height; the sway curve, at half the speed, is
        // shifted by 0.5 and multiplied by 20 degrees, so curve values 0 to 1 give -10 to 10
        // degrees.
        transform.localPosition = homePos + new Vector3(0, curveJump.Evaluate(t), 0) * 48f;
        transform.eulerAngles = new Vector3(0, 0, curveSway.Evaluate(t / 2f) - 0.5f) * 20;
    }

    private IEnumerator LoadNewScene() {
        Application.backgroundLoadingPriority = ThreadPriority.Normal;
        // False for activateOnLoad keeps the loaded scene inactive until ActivateAsync is called
        // below.
        AsyncOperationHandle<SceneInstance> newSceneOp = Addressables.LoadSceneAsync("Startup", LoadSceneMode.Single, false);
        yield return new WaitUntil(() => newSceneOp.IsDone);
        Application.backgroundLoadingPriority = ThreadPriority.Normal;

        AsyncOperation activationOp = newSceneOp.Result.ActivateAsync();

        while (!activationOp.isDone){
            yield return null;
        }
    }
}
