/*
 * Scatters random prefabs from items at this object's child positions, giving each child a
 * one-in-five chance.
 */
using UnityEngine;

public class CityItems : MonoBehaviour
{

    public GameObject[] items;

	void Start ()
    {
	    for(int a = 0; a < transform.childCount; a++)
        {
            if (Random.Range(0, 5) == 3)
                Instantiate(items[Random.Range(0, items.Length)], transform.GetChild(a).position, Quaternion.identity);

        }
	}
	
}
