/*
 * Loads scene index 1 after 120 seconds, or when startGameQuick is called. Activation is held
 * until loading reaches 0.9, then waits half a second.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class rapidStart : MonoBehaviour
{
    public float timer;
    void Update()
    {
        if(timer < 120)
        {
            timer += Time.deltaTime;
            if(timer >= 120) //start at 2 minutes
            {
                startGameQuick();
            }
        }
    }

    public void startGameQuick()
    {
        StartCoroutine(LoadSceneAsync());
    }

    IEnumerator LoadSceneAsync()
    {
        AsyncOperation op = SceneManager.LoadSceneAsync(1);
        op.allowSceneActivation = false;

        while (!op.isDone)
        {
            // Unity holds progress at 0.9 while allowSceneActivation is false, so 0.9 means
            // loading is done.
            if (op.progress >= 0.9f)
            {
                yield return new WaitForSeconds(0.5f);
                op.allowSceneActivation = true;
            }
            yield return null;
        }
    }
}
