/*
 * Keeps a reload marker above the first athlete. Each LateUpdate converts the centre joint, raised
 * 1.3 units, from main-camera viewport space into the GUI camera's world space. Show pops the
 * marker open on y, then shrinks and deactivates it after 0.5 s.
 */
using UnityEngine;

public class ReloadIndicator : MonoBehaviour {

    Transform follow;
    public Camera guiCamera;
    Camera mainCamera;
    float offsetFromPlayer = 1.3f;
    
    void Start () {
        mainCamera = Camera.main;
        follow = SingletonMonoBehaviour<EventController>.instance.athletes[0].centerJoint;
    }

    void LateUpdate() {
        Vector3 p = mainCamera.WorldToViewportPoint(follow.position + Vector3.up * offsetFromPlayer);
        Vector3 a = guiCamera.ViewportToWorldPoint(p);
        transform.position = a;
    }

    public void Show() {
        // Cancelling drops a pending close from an earlier Show, which would otherwise deactivate
        // this one.
        LeanTween.cancel(gameObject);
        gameObject.SetActive(true);
        gameObject.transform.localScale = new Vector3(1, 0, 1);
        LeanTween.scaleY(gameObject, 1, 0.3f).setEaseOutBack().setOvershoot(4);
        // Both tweens are queued at once; the 0.5 s delay lets the 0.3 s open finish before the
        // 0.2 s close starts.
        LeanTween.scaleY(gameObject, 0, 0.2f).setDelay(0.5f).setOnComplete(() => gameObject.SetActive(false));
    }
    
}
