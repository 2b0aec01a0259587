/*
 * Hands mPos to the Init callback when a "bullet"-tagged object hits this one, or else when it is
 * destroyed, including by Init's three-second timer.
 */
using UnityEngine;

public class BulletCollider : MonoBehaviour {

    private GameVector2 mPos;
    private System.Action<GameVector2> CallBack;

    public void Init(GameVector2 p, System.Action<GameVector2> call)
    {
        CallBack = call;
        mPos = p;
        Destroy(gameObject,3);
    }

    public void OnCollisionEnter(Collision collision)
    {
        if(collision.transform.tag == "bullet" && CallBack != null)
        {
            CallBack(mPos);
            // Clearing the callback first keeps OnDestroy from reporting the same position a
            // second time.
            CallBack = null;
            Destroy(gameObject);
            Destroy(collision.gameObject);
        }
    }

    private void OnDestroy()
    {
        if(CallBack != null)
        CallBack(mPos);
    }
}
