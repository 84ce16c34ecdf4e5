using UnityEngine;

public class Enemy : MonoBehaviour {
    private float speed;
    private Rigidbody2D rb2d;
    // Use this for initialization
    void Start () {
        rb2d = GetComponent<Rigidbody2D>();
        // Wave 0 has mSpeed 2, giving 2/5 + 3 = 3.4. Each wave adds 0.2.
        speed = ((BattleManager.instance.mSpeed) / 5) + 3;
        Move();
	}
	
	// Update is called once per frame
	void Update () {
		
	}
    void Move()
    {
        // The velocity is set only once. The Rigidbody2D keeps it after that.
        rb2d.velocity = new Vector2(0, -speed);
    }
}
