/*
 * Pops up a text at a point, drifts it upward, fades it out, and returns the object to the pool
 * when the move ends.
 */
using UnityEngine;
using System.Collections;

public class FloatingText : MonoBehaviour
{
    public float timer;
    public float speed;

    private Transform  cachedTransform;
    
    void Awake()
    {
        cachedTransform = transform;
        iTween.Init(gameObject);
    }

    public void OnComplete()
    {
        ObjectPoolManager.Instance.Destroy(PoolId.FloatingText, gameObject);
    }

    public void StartAnim(string text)
    {
        GetComponent<TextMesh>().text = text;
        
        // Restores full opacity, since a pooled object may still carry the faded color from its
        // last use.
        renderer.material.SetColor("_Color", Color.white);

        iTween.MoveTo(gameObject, iTween.Hash("position", 
              transform.position + Vector3.up * 0.5f, "time", timer, 
              "easetype", iTween.EaseType.linear, "oncomplete", "OnComplete"));
        
        iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.zero, "time", timer / 2.0f,
                                           "easetype", iTween.EaseType.easeOutBack));
        StartCoroutine(UpdateTextAnim());
    }

    public IEnumerator UpdateTextAnim()
    {
        yield return new WaitForSeconds(timer / 2.0f);

        Color color = Color.white;

        for (int i = 0; i < 5; i++)
        {
            // Alpha steps through 1.0, 0.8, 0.6, 0.4 and 0.2, timer/10 apart. With timer 1, the
            // last step comes at 0.9 s and the move returns the object at 1 s.
            color.a = 1.0f - (float)i / 5.0f;
            renderer.material.SetColor("_Color", color);
            
            yield return new WaitForSeconds(timer / 10.0f);
        }
    }
}
