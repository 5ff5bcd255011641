using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Explosion : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(DestroyAfterLoad());
    }

    /// <summary>
    /// Waits two seconds, then destroys this object.
    /// </summary>
    IEnumerator DestroyAfterLoad()
    {
        yield return new WaitForSeconds(2f);
        Destroy(this.gameObject);
    }
}
