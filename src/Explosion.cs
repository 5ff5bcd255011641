using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Explosion : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
    }

    /// <summary>
    /// Waits two seconds, then destroys this object; nothing shown here starts this coroutine.
    /// </summary>
    IEnumerator DestroyAfterLoad()
    {
        yield return new WaitForSeconds(2f);
        Destroy(this.gameObject);
    }
}
