/*
 * Swaps the layers of a rigidbody object's renderers while that object is inside this trigger.
 * Start turns the paired names in layers and replace into layer numbers. On enter, each renderer
 * on a layer in _layers moves to the replace layer at the same index, and on exit the same pairs
 * are applied in reverse.
 */
using UnityEngine;

public class ChangeLayer : MonoBehaviour
{
    public string[] layers;
    public string[] replace;
    int[] _layers;
    int[] _replace;

    void Start()
    {
        _layers = new int[layers.Length];
        // Sized by layers, so replace must hold at least as many names.
        _replace = new int[layers.Length];
        for(int i = 0; i < layers.Length; i++)
        {
            _layers[i] = LayerMask.NameToLayer(layers[i]);
            _replace[i] = LayerMask.NameToLayer(replace[i]);
        }
    }

    public void OnTriggerEnter(Collider other)
    {
        GameObject o = other.gameObject;
        // Climbs from the touching collider to the nearest ancestor with a Rigidbody. If no object
        // up the chain has one, nothing changes.
        while(o.rigidbody == null && o.transform.parent != null)
        {
            o = o.transform.parent.gameObject;
        }
        if (o.rigidbody)
        {
            Renderer[] ss = o.GetComponentsInChildren<Renderer>();
            foreach (Renderer r in ss)
            {
                for(int i = 0; i < _layers.Length; i++)
                {
                    if (r.gameObject.layer == _layers[i])
                    {
                        r.gameObject.layer = _replace[i];
                        // Stops at the first match, so a renderer moves once even if its new layer
                        // also appears later in the list.
                        break;
                    }
                }
            }
        }
    }

    public void OnTriggerExit(Collider other)
    {
        GameObject o = other.gameObject;
        while (o.rigidbody == null && o.transform.parent != null)
        {
            o = o.transform.parent.gameObject;
        }
        if (o.rigidbody)
        {
            Renderer[] ss = o.GetComponentsInChildren<Renderer>();
            foreach (Renderer r in ss)
            {
                for (int i = 0; i < _layers.Length; i++)
                {
                    if (r.gameObject.layer == _replace[i])
                    {
                        r.gameObject.layer = _layers[i];
                        break;
                    }
                }
            }
        }
    }
}
