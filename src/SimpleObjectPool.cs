/*
 * Reuses GameObjects instead of creating new ones. GetObject pops an inactive instance, or
 * instantiates the prefab and adds a PooledObject pointing back to this pool. ReturnObject parks
 * the instance as an inactive child of the pool. GameController takes answer buttons from here and
 * returns them between questions.
 */
using System.Collections.Generic;
using UnityEngine;

public class SimpleObjectPool : MonoBehaviour
{
    public GameObject prefab;
    private Stack<GameObject> inactiveInstances = new Stack<GameObject>();

    public GameObject GetObject()
    {
        GameObject spawnedGameObject;

        if (inactiveInstances.Count > 0)
        {
            spawnedGameObject = inactiveInstances.Pop();
        }
        else
        {
            spawnedGameObject = GameObject.Instantiate(prefab);
            PooledObject pooledObject = spawnedGameObject.AddComponent<PooledObject>();
            pooledObject.pool = this;
        }
        // The object comes back unparented and active, so callers must reparent it, as
        // ShowQuestion does.
        spawnedGameObject.transform.SetParent(null);
        spawnedGameObject.SetActive(true);
        return spawnedGameObject;
    }

    public void ReturnObject(GameObject toReturn)
    {
        PooledObject pooledObject = toReturn.GetComponent<PooledObject>();

        // Only objects made by this pool are stacked. Anything else is destroyed with a warning.
        if (pooledObject != null && pooledObject.pool == this)
        {
            toReturn.transform.SetParent(transform);
            toReturn.SetActive(false);
            inactiveInstances.Push(toReturn);
        }
        else
        {
            Debug.LogWarning(toReturn.name + " was returned to a pool it wasn't spawned from! Destroying.");
            Destroy(toReturn);
        }
    }

}public class PooledObject : MonoBehaviour
{
    public SimpleObjectPool pool;
}
