/*
 * A snail lair that counts destroyed tiles down to its next spawn and picks a snail colour by
 * weighted chance. InitSnail sets the countdown, the release limit and seven colour weights as
 * percentages. Each turn, UpdateSnailSpawn subtracts the tiles destroyed that turn and, once the
 * count reaches zero, says whether the release limit and the field's snail cap allow a spawn.
 * After a spawn, SnailWasSpawned restarts the countdown and uses up one release. AnimateLair moves
 * and rotates the leaf out and back over 30 frames.
 */
using UnityEngine;
using System.Collections;


public class SnailLair : BaseItem
{
	public GameObject LeafGraphics;
	private int snailLairId;
	private int spawnRate;
	private int breedSize;
	public int destroyTilesToSpawn;

	private int snailReleaseLimit;

	private int bluePosibility;
	private int greenPosibility;
	private int orangePosibility;
	private int purplePosibility;
	private int redPosibility;
	private int whitePosibility;
	private int yellowPosibility;

	public int spawnTimer;

	public SnailLair()
	{
		
	}


	public void InitSnail(int id, int size, int spawnStep, float bp, float gp, float op, float pp, float rp, float wp, float yp)
	{
        snailLairId = id;
        this.spawnRate = spawnStep;
        breedSize = size;

        // Fractions become whole percentages by truncation, so 0.333 becomes 33.
        bluePosibility = (int)(bp * 100);
        greenPosibility = (int)(gp * 100);
        orangePosibility = (int)(op * 100);
        purplePosibility = (int)(pp * 100);
        redPosibility = (int)(rp * 100);
        whitePosibility = (int)(wp * 100);
        yellowPosibility = (int)(yp * 100);
        destroyTilesToSpawn = this.spawnRate;
        // The release limit starts at breedSize; a breedSize of 0 is treated as a lair that never
        // runs out.
        snailReleaseLimit = breedSize;
    }

    public int SnailLairId
    {
        get { return snailLairId; }
    }

    public int SpawnRate
    {
        get { return spawnRate; }
    }

    public int BreedSize
    {
        get { return breedSize; }
    }

    public bool UpdateSnailSpawn(int snailsOnField)
    {
       
        // Example: with spawnRate 5, destroying 3 tiles leaves 2, and destroying 4 more next turn
        // gives -2, which qualifies.
        destroyTilesToSpawn -= MyFieldController.TilesDestroyedInTurn;
        if (destroyTilesToSpawn <= 0)
        {
			if ((snailReleaseLimit > 0 || breedSize == 0)      //release limit isn't exceeded or lair is infinite
				&& (snailsOnField < MyFieldController.TaskController.GetMaxSnailsOnMap()        //there is less than max number of snails on field
				|| MyFieldController.TaskController.GetMaxSnailsOnMap() == 0))                 // infinite count of snails on map
            {
                // Clamped to 0 so surplus destroyed tiles are not carried over; SnailWasSpawned
                // then resets the count to SpawnRate.
                destroyTilesToSpawn = 0;
                return true;
            }
        }
        // If the count is reached but the limit or the cap blocks a spawn, the count stays at or
        // below zero and is checked again next turn.
        return false;
    }

    public ItemType ChooseSnailColor()
    {

        // Draws a number from 1 to 100 and tests the colours in a fixed order against running
        // sums. Example: blue 20 and green 30 give blue for 1 to 20 and green for 21 to 50.
        int randomSnail = Random.Range(1, 101);
 
        int currentSnail = 0;
        currentSnail += bluePosibility;
  
        if (randomSnail <= currentSnail)
        {
            return ItemType.TileBlue;
        }

        currentSnail += greenPosibility;
        if (randomSnail <= currentSnail)
        {
            return ItemType.TileGreen;
        }

        currentSnail += orangePosibility;
        if (randomSnail <= currentSnail)
        {
            return ItemType.TileOrange;
        }

        currentSnail += purplePosibility;
        if (randomSnail <= currentSnail)
        {
            return ItemType.TilePurple;
        }

        currentSnail += redPosibility;
        if (randomSnail <= currentSnail)
        {
            return ItemType.TileRed;
        }

        currentSnail += whitePosibility;
        if (randomSnail <= currentSnail)
        {
            return ItemType.TileWhite;
        }

        currentSnail += yellowPosibility;
        if (randomSnail <= currentSnail)
        {
            return ItemType.TileYellow;
        }

        // When the weights sum to less than 100, including losses from truncation, the remaining
        // draws go to yellow.
        return ItemType.TileYellow;
    }

    public void SnailWasSpawned()
    {
        destroyTilesToSpawn = SpawnRate;
        // With breedSize 0 this goes negative, which UpdateSnailSpawn ignores because it also
        // accepts breedSize 0.
        snailReleaseLimit--;
    }

	public void AnimateLair()
	{
		StartCoroutine (LeafAnimation ());
	}

	private IEnumerator LeafAnimation()
	{
		// The first loop runs 15 frames, moving the leaf by +2, +2 at z -10 and rotating it -6
		// degrees each frame. The second runs 15 frames at z -2 undoing this, so x, y and the
		// rotation end where they started.
		int frames = 30;
		do
		{
			LeafGraphics.transform.localPosition = new Vector3 (LeafGraphics.transform.localPosition.x + 2, LeafGraphics.transform.localPosition.y + 2, -10);
			LeafGraphics.transform.localRotation = Quaternion.Euler (new Vector3 (0, 0, LeafGraphics.transform.localRotation.eulerAngles.z - 6));
			frames --;
			yield return new WaitForEndOfFrame();
		}while(frames > 15);

		do
		{
			LeafGraphics.transform.localPosition = new Vector3 (LeafGraphics.transform.localPosition.x - 2, LeafGraphics.transform.localPosition.y - 2, -2);
			LeafGraphics.transform.localRotation = Quaternion.Euler (new Vector3 (0, 0, LeafGraphics.transform.localRotation.eulerAngles.z + 6));
			frames --;
			yield return new WaitForEndOfFrame();
		}while(frames >= 1);


		yield return null;
	}
}
