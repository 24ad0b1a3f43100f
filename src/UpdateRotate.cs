using UnityEngine;

public class UpdateRotate : MonoBehaviour {

    public bool updateRotate = true;
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
        // Copies the parent's x and y but mirrors z. With parent z at 30, the child's local z
        // becomes -30, which cancels the parent's tilt around z.
        if (updateRotate)
        {
            this.transform.localEulerAngles = new Vector3(this.transform.parent.localEulerAngles.x,
                this.transform.parent.localEulerAngles.y, -1.0f*this.transform.parent.localEulerAngles.z);
        }
	}
}
