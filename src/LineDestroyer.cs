/*
 * Copies the ten blocks in Manager's lineBlock and slides them along negative z until the last one
 * passes slideLimit. Then each block drifts and spins by its own random vector while its downward
 * speed grows every frame. Once any block drops below y -3, the next frame destroys all ten blocks
 * and this object.
 */
using UnityEngine;

[System.Serializable]
public class LineDestroyer : MonoBehaviour {

	public GameObject[] blocks;
	public Vector3[] rotation;
	public Vector3[] translation;
	public float slideLimit;
	public float lineSpeed;
	public float fallSpeed;
	public float rotSpeed;
	private float accel;
	public bool isFalling;
	public Manager mScript;
	public bool destroyCubes;

	public void  Start ()
	{
		blocks = new GameObject[10];
		rotation = new Vector3[10];
		translation = new Vector3[10];

		mScript = (Manager)FindObjectOfType(typeof(Manager));

		accel = 1;

		for (int i=0; i<10; i++)
		{
			blocks[i] = mScript.lineBlock[i];
			// The spin is mostly around the y axis, and the fall always goes down and toward
			// negative z, with a random sideways drift.
			rotation[i] = new Vector3(Random.Range(-0.2f,0.2f),Random.Range(-1f,1f),Random.Range(-0.2f,0.2f));
			translation[i] = new Vector3(Random.Range(-1f,1f),-1,-1);
		}

		isFalling = false;
		destroyCubes = false;
	}

	public void  Update ()
	{
		int i;

		if (!destroyCubes)
		{
			if (!isFalling) 
			{
				for (i = 0; i<10; i++)
				{
					blocks[i].transform.Translate(0,0,-Time.deltaTime*lineSpeed, Space.World);

					// Only block 9 is tested against slideLimit, and all ten blocks move together.
					if (i==9)
						if (blocks[i].transform.position.z < slideLimit) isFalling=true;
				}
			}
			else 
			{
				for (i = 0; i<10; i++)
				{
					// Unity's null check skips blocks that have already been destroyed elsewhere.
					if(blocks[i])
					{
						blocks[i].transform.Translate(translation[i].x * Time.deltaTime * fallSpeed, translation[i].y * Time.deltaTime * (fallSpeed+accel), translation[i].z * Time.deltaTime * fallSpeed, Space.World);
						blocks[i].transform.Rotate(rotation[i]*Time.deltaTime*rotSpeed, Space.World);
						if(blocks[i].transform.position.y < -3) destroyCubes = true;
					}
				}
				// accel rises by 0.5 each frame, not each second, so after 10 falling frames the
				// downward factor is fallSpeed plus 6.
				accel += 0.5f;
			}
		}
		else
		{
			for (i = 0; i<10; i++)
			{
				Destroy (blocks[i]);
			}
			Destroy(this.gameObject);
		}

	}
}
