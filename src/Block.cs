/*
 * Controls one falling piece on a grid shared through Manager.field. Start reads the piece's 4x4
 * shape from the matrix strings, spawns its cubes under the rotator and ends the game if the spawn
 * cells are taken; otherwise FallDown steps it down one row at a time through Fall. Update turns
 * keyboard, pad and touch input into MoveHorizontal calls, fast drops and rotations, and plays the
 * quarter-turn animation that a rotation starts. Logical changes keep one order: SetBlock(0)
 * clears the piece's cells in the field, the position or shape changes, CheckBlock tests it, and
 * SetBlock(1) writes it back. When the piece lands, its cells stay written, static cubes replace
 * it and Manager is asked for the next piece.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Block : MonoBehaviour
{
	public GameObject cube;
	public GameObject rotator;
	/// <summary>
	/// Shape rows as digit strings, at least four strings of at least four characters each; the
	/// first string is the top row and a non-zero digit marks a filled cell. A non-digit character
	/// makes int.Parse throw in Start.
	/// </summary>
	public string[] matrix;

	/// <summary>
	/// Field row reference for blockMatrix row 0; when no fall is being animated,
	/// transform.position.y equals yLocation + 1.
	/// </summary>
	private byte yLocation;
	/// <summary>
	/// 4x4 shape with index = column + 4 * row, where row 0 is the bottom row (the last matrix
	/// string). Non-zero means filled.
	/// </summary>
	private byte[] blockMatrix;
	/// <summary>
	/// Copy of blockMatrix taken before a rotation, so a blocked rotation can be undone.
	/// </summary>
	private byte[] tempMatrix;
	private bool canMove = true;
	private float fallSpeed;
	/// <summary>
	/// Degrees per second of the rotation animation; a 90 degree turn at 1200 takes about 0.075 s.
	/// </summary>
	private float rotSpeed = 1200;
	/// <summary>
	/// Local offsets the rotator slides to during each quarter turn of the shifted pieces; destIter
	/// picks the entry, stepping down in RotateBlockLeft and up in RotateBlockRight, wrapping
	/// within 0..3.
	/// </summary>
	private Vector3[] newDest;
	private int destIter;
	/// <summary>
	/// Degrees turned so far in the current animation, positive for rotType 1 and negative for
	/// rotType 2.
	/// </summary>
	private float angleChange;
	private float deltaT;
	/// <summary>
	/// 0 = idle, 1 = z angle increasing (set by RotateBlockLeft), 2 = z angle decreasing (set by
	/// RotateBlockRight).
	/// </summary>
	private int rotType;
	/// <summary>
	/// Stays false from a successful rotation until Update finishes the 90 degree animation, so
	/// turns cannot overlap.
	/// </summary>
	private bool canRotate = true;
	public Manager mScript;
	public AudioClip rotate;
    public AudioClip slide;
    public AudioClip drop;
	public AudioClip blocked;
	
	/// <summary>
	/// Screen areas for button-style touch control, tested against touch positions in Update.
	/// </summary>
	public static Rect leftRect;
	public static Rect rightRect;
	public static Rect rotRect;
	public static Rect downRect;
	private bool touchmoved = false;
	private bool isMobile;
	private bool dPadFix = false;	//prevents drop from happening if dpad is used while initially pressing 'A' button

	// Use this for initialization
	IEnumerator Start () 
	{
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
			isMobile = true;
		isMobile = true;
        dPadFix = false;
        touchmoved = false;
		blockMatrix = new byte[16];
		tempMatrix = new byte[16];
		// Y is zeroed so the cubes below are created at heights fixed by the shape row alone,
		// before the piece is lifted to its spawn row.
		Vector3 startPos = transform.position;
		startPos.y = 0;
		transform.position = startPos;
        fallSpeed = Manager.fallSpeed;
		mScript = (Manager)FindObjectOfType(typeof(Manager));
		
		newDest = new Vector3[4];
		newDest[0] = Vector3.zero;
		newDest[1] = new Vector3(0, -1, 0);
		newDest[2] = new Vector3(-1, -1, 0);
		newDest[3] = new Vector3(-1, 0, 0);
		destIter = 0;

		//reading block information
		int k = 0;
		// Strings are read from last to first, so blockMatrix row 0 is the bottom row. A cube for
		// matrix[i] column j goes to x = j - 2 + position.x and y = 2 - i; for example matrix[3]
		// column 0 lands two units left of the piece at y = -1.
		for(int i = 3; i >= 0; i--)
		{
			for(int j = 0; j < 4; j++)
			{
				int thisBlock = int.Parse(matrix[i].Substring(j, 1));
				if(thisBlock != 0)
				{
					GameObject block = (GameObject) Instantiate(cube, new Vector3(j - 2 + transform.position.x, 4 - (i + 1) - 1, 0), Quaternion.identity);
					block.transform.parent = rotator.transform;
				}

				blockMatrix[k++] = (byte) thisBlock;
			}
		}

		// Spawn four rows below the field top; the object's y is set one above yLocation, the same
		// offset Fall keeps.
		yLocation = (byte) (Manager.fieldH - 4);
        Vector3 spawnPos = transform.position;
        spawnPos.y = yLocation + 1;
        transform.position = spawnPos;

		// If the spawn cells are already taken the game ends, and the piece is removed before it
		// writes itself into the field.
		if(CheckBlock(0, 0, false))
		{
			StartCoroutine(mScript.GameOver());

			canMove = false;
			Destroy(this.gameObject);
		}
		else
		{
			// One fall interval passes before the first step down.
			yield return new WaitForSeconds(1/fallSpeed);

			StartCoroutine(FallDown());
		}
	}

    /// <summary>
    /// Loops for the life of the piece: steps down while the row below is free and the game is not
    /// paused; on contact it plays a short bounce and then, if still resting, leaves static cubes
    /// behind and hands over to the next piece.
    /// </summary>
    IEnumerator FallDown()
    {
        while (true)
        {
            if (CheckBlock(0, -1, true))
            {
                mScript.PlayStackSound();
                float tempy = transform.position.y;   // just to ensure piece fit in the bottom perfectly
                float initime = Time.time;
                // Rise for 0.08 s at 1.4 units per second (about 0.11 units), then sink for the
                // next 0.08 s, never below the resting height.
                while (Time.time < initime + 0.08f)
                {
                    Vector3 upPos = transform.position;
                    upPos.y += 1.4f * Time.deltaTime;
                    transform.position = upPos;
                    yield return null;
                }
                while (Time.time < initime + 0.16f)
                {
                    Vector3 downPos = transform.position;
                    downPos.y -= 1.4f * Time.deltaTime;
                    transform.position = downPos;
                    if (transform.position.y < tempy)
                    {
                        Vector3 clampPos = transform.position;
                        clampPos.y = tempy;
                        transform.position = clampPos;
                    }
                    yield return null;
                }
                Vector3 restPos = transform.position;
                restPos.y = tempy;
                transform.position = restPos;

                // A move or turn during the bounce can leave the piece over an empty cell, and then
                // it falls on from there.
                if (!CheckBlock(0, -1, true))
                    continue;
                
                // Each filled cell becomes a static cube at x = i % 4 - 2 + position.x and y = i /
                // 4 + yLocation; its field cells, written by SetBlock(1), stay set so later pieces
                // collide with them.
                for (int i = 0; i < 16; i++)
                    if(blockMatrix[i] != 0)
                        Instantiate(cube, new Vector3(i % 4 - 2 + transform.position.x, i / 4 + yLocation, 0), Quaternion.identity);
                if (!GUISettingss.relaxMode)
                    Manager.score += 5;     // only scored outside relax mode
                Manager.piecesPlaced++;

                // Passes the field row of the piece's bottom shape row (yLocation + 0 - 1 in
                // SetBlock's formula).
                mScript.NewPiece(yLocation - 1);
                Destroy(this.gameObject);
                yield return null;
            }
            else if (!Manager.paused)
                yield return StartCoroutine(Fall());
            else yield return null;
        }
    }

	/// <summary>
	/// Input is read only while not paused, but the rotation animation at the end runs every frame
	/// regardless.
	/// </summary>
	void Update()
	{
		if(!Manager.paused)
		{
			//horizontal movement
			if((Input.GetAxis("Horizontal") < 0 || InputManager.GetButton("DPL", 1)) && canMove)
			{
				StartCoroutine(MoveHorizontal(-1));
			}
			else if((Input.GetAxis("Horizontal") > 0 || InputManager.GetButton("DPR", 1)) && canMove)
			{
				StartCoroutine(MoveHorizontal(1));
			}
			
			// Fast drop: fallSpeed 30 makes each row in Fall take about 1/30 s, and canMove false
			// blocks sideways moves until release restores Manager.fallSpeed.
			if(Input.GetButtonDown("Drop") || Input.GetKeyDown(KeyCode.Space) || InputManager.GetButtonDown("DPD", 1))
			{
				if(InputManager.GetButtonDown("DPD", 1))
					dPadFix = true;
				
                fallSpeed = 30;
				canMove = false;
				GetComponent<AudioSource>().clip = drop;
                GetComponent<AudioSource>().volume = GUISettingss.volumeFX;
                GetComponent<AudioSource>().Play();
			}

			if(!canMove)
				if(Input.GetButtonUp("Drop") || Input.GetKeyUp(KeyCode.Space) || (InputManager.GetButtonUp("DPD", 1) && dPadFix))
				{
					if(dPadFix)
						dPadFix = false;
					
                    fallSpeed = Manager.fallSpeed;
					canMove = true;
					GetComponent<AudioSource>().Stop();
				}

			//rotaciones
			if(InputManager.GetButtonDown("A", 1) || InputManager.GetButtonDown("X", 1))
			{
				if(InputManager.GetButtonDown("A", 1))
					RotateBlockRight();
				if(InputManager.GetButtonDown("X", 1))
					RotateBlockLeft();
			}
            // With counterRotation on, the plain key turns left and Shift turns right; with it
            // off, the reverse.
            if (Input.GetButtonDown("Rotate"))
                if (GUISettingss.counterRotation)
                    if (Input.GetKey(KeyCode.RightShift) || Input.GetKey(KeyCode.LeftShift))
                        RotateBlockRight();
                    else
                        RotateBlockLeft();
                else
                    if (Input.GetKey(KeyCode.RightShift) || Input.GetKey(KeyCode.LeftShift))
                        RotateBlockLeft();
                    else
                        RotateBlockRight();

			if(isMobile)
			{
                // Slide mode uses one touch: a drag that is mostly sideways moves the piece, a
                // drag that is mostly downward starts a fast drop guarded by Manager.falling, and
                // a touch that ends or is canceled without any drag rotates.
                if (GUISettingss.slideControl)
                {
                    if (Input.touchCount == 1)
                    {
                        Touch touch = Input.GetTouch(0);

                        if (touch.phase == TouchPhase.Moved)
                        {
                            float x = touch.deltaPosition.x;
                            float y = touch.deltaPosition.y;

                            if (x != 0 || y != 0)
                            {
                                touchmoved = true;
                                if (Mathf.Abs(x) > Mathf.Abs(y))
                                {
                                    if (x < 0)
                                        if (canMove)
                                            StartCoroutine(MoveHorizontal(-1));
                                    if (x > 0)
                                        if (canMove)
                                            StartCoroutine(MoveHorizontal(1));
                                }
                                else
                                {
                                    if (y < 0)
                                        if (!Manager.falling)
                                        {
                                            fallSpeed = 30;
                                            canMove = false;
                                            GetComponent<AudioSource>().clip = drop;
                                            GetComponent<AudioSource>().volume = GUISettingss.volumeFX;
                                            GetComponent<AudioSource>().Play();
                                            Manager.falling = true;
                                        }
                                }
                            }
                        }

                        if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                        {
                            if (!touchmoved)
                            {
                                if (GUISettingss.counterRotation)
                                    RotateBlockLeft();
                                else
                                    RotateBlockRight();
                            }
                            touchmoved = false;
                        }

                        // Lifting the finger ends a slide-started fast drop and restores the
                        // normal speed.
                        if (touch.phase == TouchPhase.Ended && Manager.falling)
                        {
                            Manager.falling = false;
                            fallSpeed = Manager.fallSpeed;
                            canMove = true;
                            GetComponent<AudioSource>().Stop();
                        }
                    }
                }
                else
                {
                    // Button mode tests each touch against the screen rects; a new touch on the
                    // left, right or rotate rect acts once, and the down rect holds a fast drop
                    // from touch start until that touch ends or is canceled.
                    if (Input.touchCount > 0)
                    {
                        for (int i = 0; i < Input.touchCount; i++)
                        {
                            Touch touch = Input.GetTouch(i);
                            if (leftRect.Contains(touch.position) && touch.phase == TouchPhase.Began)
                            {
                                if (canMove)
                                    StartCoroutine(MoveHorizontal(-1));
                            }
                            if (rightRect.Contains(touch.position) && touch.phase == TouchPhase.Began)
                            {
                                if (canMove)
                                    StartCoroutine(MoveHorizontal(1));
                            }
                            if (downRect.Contains(touch.position) && touch.phase == TouchPhase.Began)
                            {
                                fallSpeed = 30;
                                canMove = false;
                                GetComponent<AudioSource>().clip = drop;
                                GetComponent<AudioSource>().volume = GUISettingss.volumeFX;
                                GetComponent<AudioSource>().Play();
                            }
                            if (downRect.Contains(touch.position))
                                if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                                {
                                    fallSpeed = Manager.fallSpeed;
                                    canMove = true;
                                    GetComponent<AudioSource>().Stop();
                                }
                            if (rotRect.Contains(touch.position) && touch.phase == TouchPhase.Began)
                                if (GUISettingss.counterRotation)
                                    RotateBlockLeft();
                                else
                                    RotateBlockRight();
                        }
                    }
                }
            }
		}

		// Turns the rotator by rotSpeed * deltaTime each frame; for shifted pieces the rotator
		// also slides toward newDest[destIter] with t = angleChange / 90.
		if(rotType == 1)		//clockwise
		{
			deltaT = Time.deltaTime;
			angleChange += deltaT * rotSpeed;

			Vector3 angles = rotator.transform.eulerAngles;
			angles.z += deltaT * rotSpeed;
			rotator.transform.eulerAngles = angles;
							
			if(!Manager.isClassic && Manager.currentBlock < 5 || Manager.isClassic && Manager.currentBlock == 6)
				rotator.transform.localPosition = Vector3.Lerp(rotator.transform.localPosition, newDest[destIter], angleChange/90);

			// Overshoot is taken back so the turn ends at exactly 90 degrees: if angleChange
			// reaches 96, z is reduced by 6.
			if(angleChange > 90)
			{
				Vector3 endAngles = rotator.transform.eulerAngles;
				endAngles.z -= angleChange - 90;
				rotator.transform.eulerAngles = endAngles;
				angleChange = 0;
				rotType = 0;
				canRotate = true;
			}
		}
		else if(rotType == 2)	//ccw
		{
			deltaT = Time.deltaTime;
			angleChange -= deltaT * rotSpeed;

			Vector3 angles = rotator.transform.eulerAngles;
			angles.z -= deltaT * rotSpeed;
			rotator.transform.eulerAngles = angles;
			
			if(!Manager.isClassic && Manager.currentBlock < 5 || Manager.isClassic && Manager.currentBlock == 6)
				rotator.transform.localPosition = Vector3.Lerp(rotator.transform.localPosition, newDest[destIter], -angleChange/90);

			// Mirror of the other direction: an angleChange of -96 adds 6 back to z.
			if(angleChange < -90)
			{
				Vector3 endAngles = rotator.transform.eulerAngles;
				endAngles.z -= angleChange + 90;
				rotator.transform.eulerAngles = endAngles;
				angleChange = 0;
				rotType = 0;
				canRotate = true;
			}
		}
	}

	/// <summary>
	/// Returns true if any filled cell, moved by x columns and y rows, lands on a non-zero field
	/// cell. With destructive set, the piece's own cells are cleared during the test and rewritten
	/// after, so it does not collide with itself; callers that have already cleared them pass
	/// false.
	/// </summary>
	public bool CheckBlock(int x, int y, bool destructive)
	{
		if(destructive)
			SetBlock(0);

		bool check = false;
        for (int i = 0; i < 16; i++)
            if (blockMatrix[i] != 0)
                if (Manager.field[(int)(transform.position.x - 2 + x + i % 4 + (i / 4 + yLocation + y - 1) * Manager.fieldW)] != 0)
                {
                    check = true;
                    break;
                }
            
        if (destructive)
			SetBlock(1);

		return check;
	}

	/// <summary>
	/// Rotates the shape a quarter turn and keeps it only if it fits; on success the logical shape
	/// changes at once and Update animates the cubes with rotType 1.
	/// </summary>
	public void RotateBlockLeft()
	{
		if(canRotate)
		{
			canRotate = false;
			
			for(int i = 0; i < 16; i++)
				tempMatrix[i] = blockMatrix[i];

			SetBlock(0);
			
			for(int i = 0; i < 4; i++)
			{
				for(int j = 0; j < 4; j++)
				{
					// Cell (column j, row i) moves to (column 3 - i, row j); for example index 1
					// (column 1, row 0) goes to index 7 (column 3, row 1).
					blockMatrix[(3 - i) + j * 4] = tempMatrix[j + i * 4];
				}
			}

			// For these pieces the rotated shape is shifted one column left, with column 3
			// emptied. Ascending j reads each source column before it is overwritten.
			if(!Manager.isClassic && Manager.currentBlock < 5 || Manager.isClassic && Manager.currentBlock == 6)
			{
				for(int i = 0; i < 4; i++)
				{
					for(int j = 0; j < 4; j++)
					{
						if(j < 3)
							blockMatrix[j + i * 4] = blockMatrix[(j + 1) + i * 4];
						else
							blockMatrix[j + i * 4] = 0;
					}
				}
			}


			// Own cells were cleared above, so a non-destructive check is enough; on collision the
			// copy is restored and written back.
			if(CheckBlock(0, 0, false))
			{
				for(int i = 0; i < 16; i++)
					blockMatrix[i] = tempMatrix[i];
				SetBlock(1);
				
				GetComponent<AudioSource>().clip = blocked;
                GetComponent<AudioSource>().volume = GUISettingss.volumeFX;
                GetComponent<AudioSource>().Play();
				canRotate = true;
			}
			else
			{
				GetComponent<AudioSource>().clip = rotate;
                GetComponent<AudioSource>().volume = GUISettingss.volumeFX;
                GetComponent<AudioSource>().Play();

				if (!Manager.isClassic && Manager.currentBlock < 5 || Manager.isClassic && Manager.currentBlock == 6)
				{
					destIter--;
					if (destIter <= -1)
						destIter = 3;
				}
				
				rotType = 1;

				SetBlock(1);
			}
		}
	}
	
	/// <summary>
	/// Same steps as RotateBlockLeft, with the opposite turn and rotType 2.
	/// </summary>
	public void RotateBlockRight()
	{
		if(canRotate)
		{
			canRotate = false;
			
			for(int i = 0; i < 16; i++)
				tempMatrix[i] = blockMatrix[i];
			
			SetBlock(0);
			
			for(int i = 0; i < 4; i++)
			{
				for(int j = 0; j < 4; j++)
				{
					// Cell (column j, row i) moves to (column i, row 3 - j); for example index 1
					// (column 1, row 0) goes to index 8 (column 0, row 2).
					blockMatrix[i + (3 - j) * 4] = tempMatrix[j + i * 4];
				}
			}

			// Here the shift is one row down, with the top row emptied; ascending i reads each
			// source row before it is overwritten.
			if(!Manager.isClassic && Manager.currentBlock < 5 || Manager.isClassic && Manager.currentBlock == 6)
			{
				for(int i = 0; i < 4; i++)
				{
					for(int j = 0; j < 4; j++)
					{
						if(i < 3)
							blockMatrix[j + i * 4] = blockMatrix[j + (i + 1) * 4];
						else
							blockMatrix[j + i * 4] = 0;
					}
				}
			}

			if(CheckBlock(0, 0, false))
			{
				for(int i = 0; i < 16; i++)
					blockMatrix[i] = tempMatrix[i];
				SetBlock(1);
				
				GetComponent<AudioSource>().clip = blocked;
                GetComponent<AudioSource>().volume = GUISettingss.volumeFX;
                GetComponent<AudioSource>().Play();
				canRotate = true;
			}
			else
			{
				GetComponent<AudioSource>().clip = rotate;
                GetComponent<AudioSource>().volume = GUISettingss.volumeFX;
                GetComponent<AudioSource>().Play();
				
				if(!Manager.isClassic && Manager.currentBlock < 5 || Manager.isClassic && Manager.currentBlock == 6)
				{
					destIter++;
					if(destIter >= 4)
						destIter = 0;
				}
				
				rotType = 2;
					
				SetBlock(1);
			}
		}
	}

	/// <summary>
	/// Writes val into the field cell of each filled shape cell: index = x - 2 + column +
	/// (yLocation + row - 1) * fieldW. With x 5, column 2, row 1, yLocation 10 and fieldW 12, that
	/// is 5 + 120 = 125.
	/// </summary>
	public void SetBlock(byte val)
	{
		for(int i = 0; i < 16; i++)
			if(blockMatrix[i] != 0)
				Manager.field[(int)(transform.position.x - 2 + i % 4 + (yLocation + i / 4 - 1) * Manager.fieldW)] = val;
	}

	/// <summary>
	/// Moves one column if the target cells are free, then holds canMove false for
	/// Manager.moveDelay.
	/// </summary>
	public IEnumerator MoveHorizontal(int dir)   // dir: -1 - left    // dir: 1 - right
	{
		if(CheckBlock(dir, 0, true))
		{
			GetComponent<AudioSource>().clip = blocked;
            GetComponent<AudioSource>().volume = GUISettingss.volumeFX;
            // The blocked sound is not restarted while it is already playing, so holding against a
            // wall does not retrigger it on every attempt.
            if (!GetComponent<AudioSource>().isPlaying)
    			GetComponent<AudioSource>().Play();			//side blocked
            yield break;
		}
		else
		{
			GetComponent<AudioSource>().clip = slide;     //to side
            GetComponent<AudioSource>().volume = GUISettingss.volumeFX;
            GetComponent<AudioSource>().Play();
		}

        SetBlock(0);
        transform.Translate(Vector3.right * dir);
        SetBlock(1);

		canMove = false;
		yield return new WaitForSeconds(Manager.moveDelay);
		// A fast drop started during the delay keeps sideways moves off until it is released.
		if(fallSpeed == Manager.fallSpeed)
			canMove = true;
	}

	/// <summary>
	/// The logical row drops at once; the visual y then runs from the old height to the new one at
	/// fallSpeed units per second and is snapped to yLocation + 1 at the end. With fallSpeed 2, one
	/// row takes about 0.5 s.
	/// </summary>
	public IEnumerator Fall()
	{
		SetBlock(0);
		yLocation--;
		SetBlock(1);

		// cur starts one above the new yLocation, so position.y = cur + 1 begins at the old
		// height.
		float cur = yLocation + 1;
		while(cur > yLocation)
		{
			Vector3 pos = transform.position;
			pos.y = cur + 1;
			transform.position = pos;
            yield return null;
			cur -= Time.deltaTime * fallSpeed;
		}

		Vector3 endPos = transform.position;
		endPos.y = yLocation + 1;
		transform.position = endPos;
	}
}
