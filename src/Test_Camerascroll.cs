/*
 * Moves the object along z at 50 units per second, wrapping back to 0 once z passes 480.
 */
using UnityEngine;

public class Test_Camerascroll : MonoBehaviour
{
	void Start()
	{
		
	}

	void Update()
	{
		Vector3 pos = this.transform.position;
		
		pos.z += Time.deltaTime * 50.0f;
		
		if(pos.z > 480.0f)
		{
			pos.z = 0;
		}
		
		this.transform.position = pos;
	}
}
