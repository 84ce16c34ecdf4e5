using UnityEngine;

public class TimeDestroy : MonoBehaviour {

    // Use this for initialization
    void Start () {
        // The object removes itself 1 s after its Start.
        Invoke("Destroy", 1f);
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    void Destroy()
    {
        // The argument selects Object.Destroy, not this method.
        Destroy(gameObject);
    }
}
