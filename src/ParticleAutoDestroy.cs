/*
 * Checks each frame and destroys its GameObject once the ParticleSystem is no longer alive,
 * meaning it has no particles left and isn't emitting.
 */
using UnityEngine;

public class ParticleAutoDestroy : MonoBehaviour
{
    private ParticleSystem ps;

    void Start()
    {
        ps = GetComponent<ParticleSystem>();
    }

    void Update()
    {
        if (ps && !ps.IsAlive())
        {
            Destroy(gameObject);
        }
    }
}
