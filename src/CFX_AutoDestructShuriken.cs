/*
 * When enabled, checks the attached particle system every half second and, once no particles
 * remain, deactivates or destroys the object as OnlyDeactivate selects.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(ParticleSystem))]
public class CFX_AutoDestructShuriken : MonoBehaviour {
    public bool OnlyDeactivate;

    void OnEnable()
    {
        StartCoroutine("CheckIfAlive");
    }

    IEnumerator CheckIfAlive()
    {
        ParticleSystem ps = this.GetComponent<ParticleSystem>();

        while (ps != null)
        {
            yield return new WaitForSeconds(0.5f);
            // Passing true also counts child systems, so any live child keeps the object.
            if (!ps.IsAlive(true))
            {
                if (OnlyDeactivate)
                {
                    this.gameObject.SetActive(false);
                    break;
                }
                else
                {
                    Object.Destroy(this.gameObject);
                    break;
                }
            }
        }
    }
}
