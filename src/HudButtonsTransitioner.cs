/*
 * Moves HUD buttons between the in-run layout and a slide-in pause menu using LeanTween. Start
 * hides the reset and pause buttons, parks the pause menu off-screen at x = outPos and tilts the
 * pause text 90 degrees. ShowReset reveals reset and pause and slides the stats away. Once the
 * replay recorder button has slid left, or at once if there is none, it reparents the exit and
 * recorder buttons under the pause menu. ShowPauseMenu toggles the menu, the pause/unpause mesh
 * and a blinking coroutine, and HideAll closes the menu and disables both buttons' colliders.
 */
using UnityEngine;
using System.Collections;

public class HudButtonsTransitioner : MonoBehaviour {

    public Renderer resetButtonRenderer;
    public AnimatedButton resetButton;
    public AnimatedButton exitButton;
    public AnimatedButton pauseButton;
    public Renderer pauseButtonRenderer;
    public GameObject pauseMenu;
    /// <summary>
    /// Set in Start only when a ReplayRecorderButton singleton exists; every later use checks it
    /// for null first.
    /// </summary>
    Transform replayRecorderButton;

    public Vector3 exitButtonpausePosition;
    public Vector3 movieButtonpausePosition;
    public GameObject stats;
    public Mesh unpauseButtonMesh;
    Mesh pauseButtonMesh;
    MeshFilter pauseButtonMeshFilter;
    public Transform pauseTextGroup;
    /// <summary>
    /// Local x of the pause menu while hidden; ShowMovieButtonOnly uses its negation, 5, as a
    /// target x.
    /// </summary>
    float outPos = -5f;

	// Use this for initialization
	void Start () {
        pauseButtonMeshFilter = pauseButtonRenderer.GetComponent<MeshFilter>();
        // Keeps the original mesh so ShowPauseMenu(false) can swap it back after showing
        // unpauseButtonMesh.
        pauseButtonMesh = pauseButtonMeshFilter.mesh;

        SetButtonActive(resetButton, false);
        SetButtonActive(pauseButton, false);

        var pos = pauseMenu.transform.localPosition;
        pos.x = outPos;
        pauseMenu.transform.localPosition = pos;

        pauseTextGroup.gameObject.SetActive(false);
        pauseTextGroup.localRotation = Quaternion.Euler(new Vector3(0, 0, 90));

        if(SingletonMonoBehaviour<ReplayRecorderButton>.instance)
            replayRecorderButton = SingletonMonoBehaviour<ReplayRecorderButton>.instance.transform;
    }

    public void ShowReset() {        
        SetButtonActive(resetButton, true);
        SetButtonActive(pauseButton, true);
        exitButton.gameObject.SetActive(false);

        // Slides the stats object to local y = 5 over half a second.
        LeanTween.moveLocalY(stats, 5, 0.5f);

        if (replayRecorderButton) {
            // Chaining MoveButtonsToPauseMenu on completion lets the recorder button finish its
            // 5-unit slide left before it is reparented.
            LeanTween.moveLocalX(replayRecorderButton.gameObject, replayRecorderButton.localPosition.x - 5, 0.5f)
                .setOnComplete(MoveButtonsToPauseMenu);
        } else
            MoveButtonsToPauseMenu();
    }

    public void HideAll() {
        // Stops every coroutine on this component, including the blink routine started by
        // ShowPauseMenu(true).
        StopAllCoroutines();

        ShowPauseMenu(false);
        pauseButton.GetComponent<Collider>().enabled = false;
        resetButton.GetComponent<Collider>().enabled = false;
        SetButtonActive(resetButton, false);
        SetButtonActive(pauseButton, false);
    }

    void SetButtonActive(AnimatedButton animatedButton, bool isActive) {
        animatedButton.gameObject.SetActive(isActive);
        if (isActive) {
            animatedButton.Activate(0);
        }
    }

    void MoveButtonsToPauseMenu() {
        StopAllCoroutines();
        exitButton.transform.SetParent(pauseMenu.transform);
        // The positions are local to the pause menu, so these buttons now slide in and out with
        // it.
        exitButton.transform.localPosition = exitButtonpausePosition;
        exitButton.gameObject.SetActive(true);
        if (replayRecorderButton) {
            replayRecorderButton.SetParent(pauseMenu.transform);
            replayRecorderButton.localPosition = movieButtonpausePosition;
        }
    }

    public void ShowPauseMenu(bool show) {
        if (show) {
            pauseButtonMeshFilter.mesh = unpauseButtonMesh;
            // Cancelling first keeps an unfinished hide tween from competing with the show tween.
            LeanTween.cancel(pauseMenu);
            // setIgnoreTimeScale lets the tween advance even when Time.timeScale is 0.
            LeanTween.moveLocalX(pauseMenu, 0, 0.3f).setEaseOutBack().setIgnoreTimeScale(true);
            // Stopping by name before starting keeps a single blink loop running when the menu is
            // shown twice.
            StopCoroutine("BlinkPauseRoutine");
            StartCoroutine("BlinkPauseRoutine");

            pauseTextGroup.gameObject.SetActive(true);
            LeanTween.cancel(pauseTextGroup.gameObject);
            LeanTween.rotateLocal(pauseTextGroup.gameObject, Vector3.zero, 2).setEase(LeanTweenType.easeOutElastic).setIgnoreTimeScale(true);
        } else {
            LeanTween.cancel(pauseMenu);
            LeanTween.moveLocalX(pauseMenu, outPos, 0.2f).setEaseInCubic().setIgnoreTimeScale(true);
            pauseButtonMeshFilter.mesh = pauseButtonMesh;
            StopCoroutine("BlinkPauseRoutine");
            // Restores full alpha and scale 1, since the blink routine may have stopped at 0.7
            // alpha or 1.1 scale.
            pauseButtonRenderer.material.SetFloat("_AlphaFade", 1f);
            pauseButtonRenderer.transform.localScale = Vector3.one * 1;

            pauseTextGroup.gameObject.SetActive(false);
            LeanTween.cancel(pauseTextGroup.gameObject);
            // Restoring the 90-degree tilt lets the next show play the elastic rotation back to
            // zero again.
            pauseTextGroup.localRotation = Quaternion.Euler(new Vector3(0, 0, 90));
        }
    }

    public void ShowMovieButtonOnly() {
        if (replayRecorderButton) {
            // Slides the recorder button to local x = 5, the negated outPos.
            LeanTween.moveLocalX(replayRecorderButton.gameObject, -outPos, 0.3f).setEaseOutBack().setIgnoreTimeScale(true);
        }
    }

    IEnumerator BlinkPauseRoutine() {
        while (true) {
            pauseButtonRenderer.material.SetFloat("_AlphaFade", 1f);
            pauseButtonRenderer.transform.localScale = Vector3.one * 1.1f;
            // Realtime waits keep the blink cycle at 0.3 s bright and 0.2 s dimmed regardless of
            // time scale.
            yield return new WaitForSecondsRealtime(0.3f);
            pauseButtonRenderer.material.SetFloat("_AlphaFade", 0.7f);
            pauseButtonRenderer.transform.localScale = Vector3.one * 1f;
            yield return new WaitForSecondsRealtime(0.2f);
        }        
    }
}
