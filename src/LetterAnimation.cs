/*
 * While the pointer is over the object, its first material fades toward white and the object spins
 * a full turn. When the pointer leaves, the color fades back to the one saved in Start.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class LetterAnimation : MonoBehaviour
{
	private Color origcolor;
	private MeshRenderer myMR;
	private bool illum;

	public void  Start ()
	{
		myMR = (MeshRenderer)this.gameObject.GetComponent(typeof(MeshRenderer));

		origcolor = myMR.materials[0].color;
	}

	public void  Update ()
	{
		// Each frame the color moves a fraction, about deltaTime times 5, of the remaining
		// distance to its target.
		if (illum)
			myMR.materials[0].color = Color.Lerp(myMR.materials[0].color, Color.white, Time.deltaTime*5);
		else if (myMR.materials[0].color != origcolor)
			myMR.materials[0].color = Color.Lerp(myMR.materials[0].color, origcolor, Time.deltaTime*5);
	}

	public void  OnMouseEnter ()
	{
		illum = true;
		StartCoroutine(Animate());
	}

	public void  OnMouseExit ()
	{
		illum = false;
	}

	public IEnumerator  Animate ()
	{
		// 180 steps of 2 degrees make 360 degrees. Each hover starts another coroutine, so
		// overlapping hovers add their turns together.
		for (int i = 0; i<180; i++)
		{
			transform.Rotate(Vector3.up * 2f, Space.World);
			yield return new WaitForSeconds(0.01f);
		}
	}
}
