/*
 * Plays board effects by building particles by hand and emitting them on the scene's particle
 * systems at a cell's position, and runs a timed shake of the board. GetPositionByItemCoords turns
 * a cell's coordinates into a local position. Each emit method copies size, color and lifetime
 * from the system it emits on, then sets its own velocities. ShowEchinusEffect starts the shake:
 * PrepareTransforms moves ObjectsToShake under ShakePoint, and Update jitters ShakePoint for
 * SHAKE_TIME seconds. At the end ReleaseTransforms puts each object back, and then the stored
 * callback runs.
 */
using System;
using UnityEngine;

public class FieldParticlesController : MonoBehaviour
{
    /// <summary>
    /// Length of the shake in seconds. Update adds Time.deltaTime to _timer each frame and ends the
    /// shake on the first frame after _timer has reached this value.
    /// </summary>
    private const float SHAKE_TIME = 1f;

    public ParticleSystem Bubbles;
    public ParticleSystem Explode;

    public Transform MainFieldParent;
    /// <summary>
    /// The effect methods read these arrays at fixed indices. Jar1 and Jar2 need at least three
    /// systems, and Aquarium1 and Spread need four. Conch needs four, and six when EmmitUpperBlock
    /// is called with level 3.
    /// </summary>
    public ParticleSystem[] Jar1;
    public ParticleSystem[] Jar2;
    public ParticleSystem[] Aquarium1;
    public ParticleSystem[] Aquarium2;
    public ParticleSystem[] Conch;
    public ParticleSystem[] Spread;
    public ParticleSystem LineEffect;
    public ParticleSystem LineExpolde;
    public ParticleSystem RootsExplode;

    public Transform ShakePoint;
    public Transform[] ObjectsToShake;

    /// <summary>
    /// Original parent and local position of each entry in ObjectsToShake, at the same index.
    /// PrepareTransforms fills them and ReleaseTransforms writes them back.
    /// </summary>
    private Transform[] _parents;
    private Vector3[] _defaultPos;

    /// <summary>
    /// ShakePoint's local position when the shake began. Every jitter frame starts from this point,
    /// so the offsets never add up over frames.
    /// </summary>
    private Vector3 _defaultLocalPosition;
	
    /// <summary>
    /// Set by ShowEchinusEffect and cleared by Update when the shake ends. _timer counts the
    /// seconds that have passed in the current shake.
    /// </summary>
    private bool _isShake;
    private float _timer;

    /// <summary>
    /// Invoked once by Update when the shake ends. A second ShowEchinusEffect call during a shake
    /// replaces it, so only the latest callback runs.
    /// </summary>
    private Action _callback;

    // Use this for initialization
    void Start ()
    {

    }

    /// <summary>
    /// Saves each shaken object's parent and local position, then reparents the object under
    /// ShakePoint so that moving ShakePoint moves them all together. Unity's parent setter keeps
    /// the world position, so nothing jumps at this step.
    /// </summary>
    private void PrepareTransforms()
    {
        _parents = new Transform[ObjectsToShake.Length];
        _defaultPos = new Vector3[ObjectsToShake.Length];

        for (int i = 0; i < ObjectsToShake.Length; i++)
        {
            _parents[i] = ObjectsToShake[i].parent;
            _defaultPos[i] = ObjectsToShake[i].transform.localPosition;
            ObjectsToShake[i].parent = ShakePoint;
        }
        // ShakePoint itself is not reparented, so this is its resting position, the one each
        // jitter frame starts from.
        _defaultLocalPosition = ShakePoint.localPosition;
    }

    /// <summary>
    /// Gives each object back its saved parent and local position. It reads the arrays that
    /// PrepareTransforms fills, so it has to follow a call to that method.
    /// </summary>
    private void ReleaseTransforms()
    {
        for (int i = 0; i < ObjectsToShake.Length; i++)
        {
            ObjectsToShake[i].parent = _parents[i];
            ObjectsToShake[i].localPosition = _defaultPos[i];
        }
    }

    public void ShowEffect()
    {
        
    }

	// Update is called once per frame
	void Update () {
	    if (_isShake)
        {
            // Integer Random.Range excludes its maximum, so each offset component lies in -50..49.
            var dv = new Vector3(UnityEngine.Random.Range(-50, 50), UnityEngine.Random.Range(-50, 50), UnityEngine.Random.Range(-50, 50));
            // MoveTowards limits the step to deltaTime*500 units. At 60 fps that is about 8.3
            // units, so each frame the board sits up to about 8.3 units from rest in a freshly
            // drawn direction.
            ShakePoint.transform.localPosition = Vector3.MoveTowards(_defaultLocalPosition, _defaultLocalPosition + dv, Time.deltaTime * 500);

            // With 0.4-second frames, _timer goes 0.4, 0.8 and then 1.2, and the shake ends on the
            // fourth frame.
            if (_timer < SHAKE_TIME)
                _timer += Time.deltaTime;
            else
            {
                _isShake = false;
                _timer = 0f;
                // The objects are back under their own parents before the callback runs.
                ReleaseTransforms();
                _callback();
            }
        }
	}

    /// <summary>
    /// Plays a large burst with a board shake, and invokes the callback after SHAKE_TIME. Calling
    /// it again during a shake keeps the parents saved when the shake began.
    /// </summary>
    public void ShowEchinusEffect(ItemCoords coords, Action callback)
    {
        // Only the first call of a shake saves the parents; a later call would record ShakePoint
        // as every object's parent. _timer is not reset here either, so the shake still ends
        // SHAKE_TIME after the first call.
        if (!_isShake)
            PrepareTransforms();
        _isShake = true;
        var point = GetPositionByItemCoords(coords);
        // Moves the burst 50 units along negative z from the cell's plane.
        point -= new Vector3(0, 0, 50);

        // Two large explosion sprites at the same point, each 500 to 700 units in size with a
        // random rotation.
        for (int i = 0; i < 2; i++)
        {
            var p = new ParticleSystem.Particle
            {
                position = point,
                size = UnityEngine.Random.Range(500f, 700f),
                color = Color.white,
                rotation = UnityEngine.Random.Range(0f, 359f),
                startLifetime = Explode.startLifetime,
                lifetime = Explode.startLifetime
            };
            Explode.Emit(p);
        }
        // Fifty bubbles, each placed -20..19 units from the point in x and y. Velocity is a random
        // vector in the unit square times an integer speed of 300..499, so both direction and
        // length vary.
        for (int i = 0; i < 50; i++)
        {
            var x = UnityEngine.Random.Range(-20, 20);
            var y = UnityEngine.Random.Range(-20, 20);
            var dp = new Vector3(x, y, 0);
            {
                var p = new ParticleSystem.Particle
                {
                    position = point + dp,
                    size = UnityEngine.Random.Range(30f, 40f),
                    startLifetime = Bubbles.startLifetime,
                    color = Bubbles.startColor,
                    rotation = Bubbles.startRotation,
                    lifetime = Bubbles.startLifetime,
                    velocity = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), 0) *
                               UnityEngine.Random.Range(300, 500)
                };

                Bubbles.Emit(p);
            }
        }

        _callback = callback;
    }

    /// <summary>
    /// A smaller form of the Echinus burst with no shake. It emits one explosion sprite tinted with
    /// the given color at the template's size, plus ten bubbles whose speed comes from
    /// Bubbles.startSpeed.
    /// </summary>
    public void EmmitBubbles(ItemCoords coords, Color color)
    {
        var point = GetPositionByItemCoords(coords);

        {
            var p = new ParticleSystem.Particle
            {
                position = point,
                size = Explode.startSize,
                color = color,
                rotation = UnityEngine.Random.Range(0f, 369f),
                startLifetime = Explode.startLifetime,
                lifetime = Explode.startLifetime
            };
            Explode.Emit(p);
        }
        for (int i = 0; i < 10; i++)
        {
            var x = UnityEngine.Random.Range(-20, 20);
            var y = UnityEngine.Random.Range(-20, 20);
            var dp = new Vector3(x, y, 0);
            {
                var p = new ParticleSystem.Particle
                {
                    position = point + dp,
                    size = UnityEngine.Random.Range(30f, 40f),
                    startLifetime = Bubbles.startLifetime,
                    color = Bubbles.startColor,
                    rotation = Bubbles.startRotation,
                    lifetime = Bubbles.startLifetime,
                    velocity = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), 0) * Bubbles.startSpeed
                };

                Bubbles.Emit(p);
            }
        }
    }

    private Vector3 GetPositionByItemCoords(ItemCoords coords)
    {
        var x = coords.I * Constants.CELL_SIZE;
        var y = -coords.J * Constants.CELL_SIZE;
        return new Vector3(x, y);
    }

    /// <summary>
    /// Emits one particle on each of the three Jar1 systems, all starting at the cell. The first
    /// rises at a random 90..120 units per second, the second moves down-right, and the third moves
    /// left at 80.
    /// </summary>
    public void EmmitBackLayer1(ItemCoords coords)
    {
        var point = GetPositionByItemCoords(coords);

        var p1 = new ParticleSystem.Particle
        {
            position = point,
            size = Jar1[0].startSize,
            color = Jar1[0].startColor,
            startLifetime = Jar1[0].startLifetime,
            lifetime = Jar1[0].startLifetime,
            velocity = Vector3.up * UnityEngine.Random.Range(90f, 120f)
        };

        // (1,-1,0) is not normalized, so this particle moves at 60*sqrt(2), about 84.9 units per
        // second.
        var p2 = new ParticleSystem.Particle
        {
            position = point,
            size = Jar1[1].startSize,
            color = Jar1[1].startColor,
            startLifetime = Jar1[1].startLifetime,
            lifetime = Jar1[1].startLifetime,
            velocity = new Vector3(1, -1, 0) * 60
        };

        var p3 = new ParticleSystem.Particle
        {
            position = point,
            size = Jar1[2].startSize,
            color = Jar1[2].startColor,
            startLifetime = Jar1[2].startLifetime,
            lifetime = Jar1[2].startLifetime,
            velocity = Vector3.left * 80
        };

        Jar1[0].Emit(p1);
        Jar1[1].Emit(p2);
        Jar1[2].Emit(p3);
    }

    /// <summary>
    /// Same pattern as EmmitBackLayer1, using the Jar2 systems.
    /// </summary>
    public void EmmitBackLayer2(ItemCoords coords)
    {
        var point = GetPositionByItemCoords(coords);

        var p1 = new ParticleSystem.Particle
        {
            position = point,
            size = Jar2[0].startSize,
            color = Jar2[0].startColor,
            startLifetime = Jar2[0].startLifetime,
            lifetime = Jar2[0].startLifetime,
            velocity = Vector3.up * UnityEngine.Random.Range(90f, 120f)
        };

        var p2 = new ParticleSystem.Particle
        {
            position = point,
            size = Jar2[1].startSize,
            color = Jar2[1].startColor,
            startLifetime = Jar2[1].startLifetime,
            lifetime = Jar2[1].startLifetime,
            velocity = new Vector3(1, -1, 0) * 60
        };

        var p3 = new ParticleSystem.Particle
        {
            position = point,
            size = Jar2[2].startSize,
            color = Jar2[2].startColor,
            startLifetime = Jar2[2].startLifetime,
            lifetime = Jar2[2].startLifetime,
            velocity = Vector3.left * 80
        };


        Jar2[0].Emit(p1);
        Jar2[1].Emit(p2);
        Jar2[2].Emit(p3);
    }

    /// <summary>
    /// Emits four particles, one per Aquarium1 system, along the four diagonals. (up+left)/2 has a
    /// length of about 0.707, so a factor of 70 gives about 49.5 units per second. The first
    /// particle's factor is a random 90..120.
    /// </summary>
    public void EmmitUpperLock(ItemCoords coords)
    {
        var point = GetPositionByItemCoords(coords);

        var p1 = new ParticleSystem.Particle
        {
            position = point,
            size = Aquarium1[0].startSize,
            color = Aquarium1[0].startColor,
            startLifetime = Aquarium1[0].startLifetime,
            lifetime = Aquarium1[0].startLifetime,
            velocity = (Vector3.up + Vector3.left) / 2 * UnityEngine.Random.Range(90f, 120f)
        };

        var p2 = new ParticleSystem.Particle
        {
            position = point,
            size = Aquarium1[1].startSize,
            color = Aquarium1[1].startColor,
            startLifetime = Aquarium1[1].startLifetime,
            lifetime = Aquarium1[1].startLifetime,
            velocity = (Vector3.up + Vector3.right) / 2 * 70
        };

        var p3 = new ParticleSystem.Particle
        {
            position = point,
            size = Aquarium1[2].startSize,
            color = Aquarium1[2].startColor,
            startLifetime = Aquarium1[2].startLifetime,
            lifetime = Aquarium1[2].startLifetime,
            velocity = (Vector3.down + Vector3.right) / 2 * 60
        };

        var p4 = new ParticleSystem.Particle
        {
            position = point,
            size = Aquarium1[3].startSize,
            color = Aquarium1[3].startColor,
            startLifetime = Aquarium1[3].startLifetime,
            lifetime = Aquarium1[3].startLifetime,
            velocity = (Vector3.down + Vector3.left) / 2 * 60
        };

        Aquarium1[0].Emit(p1);
        Aquarium1[1].Emit(p2);
        Aquarium1[2].Emit(p3);
        Aquarium1[3].Emit(p4);
    }

    /// <summary>
    /// Same four-diagonal burst as EmmitUpperLock, using the Spread systems.
    /// </summary>
    public void EmmitSpread(ItemCoords coords)
    {
        var point = GetPositionByItemCoords(coords);

        var p1 = new ParticleSystem.Particle
        {
            position = point,
            size = Spread[0].startSize,
            color = Spread[0].startColor,
            startLifetime = Spread[0].startLifetime,
            lifetime = Spread[0].startLifetime,
            velocity = (Vector3.up + Vector3.left) / 2 * UnityEngine.Random.Range(90f, 120f)
        };

        var p2 = new ParticleSystem.Particle
        {
            position = point,
            size = Spread[1].startSize,
            color = Spread[1].startColor,
            startLifetime = Spread[1].startLifetime,
            lifetime = Spread[1].startLifetime,
            velocity = (Vector3.up + Vector3.right) / 2 * 70
        };

        var p3 = new ParticleSystem.Particle
        {
            position = point,
            size = Spread[2].startSize,
            color = Spread[2].startColor,
            startLifetime = Spread[2].startLifetime,
            lifetime = Spread[2].startLifetime,
            velocity = (Vector3.down + Vector3.right) / 2 * 60
        };

        var p4 = new ParticleSystem.Particle
        {
            position = point,
            size = Spread[3].startSize,
            color = Spread[3].startColor,
            startLifetime = Spread[3].startLifetime,
            lifetime = Spread[3].startLifetime,
            velocity = (Vector3.down + Vector3.left) / 2 * 60
        };

        Spread[0].Emit(p1);
        Spread[1].Emit(p2);
        Spread[2].Emit(p3);
        Spread[3].Emit(p4);
    }

    /// <summary>
    /// Sends line particles from the cell in the directions chosen by type, then emits one
    /// explosion at the cell even when the switch matches no case. countToSides is read as left,
    /// down, right and up at indices 0 to 3, so Cross needs all four entries. Each entry sets how
    /// long that line lives.
    /// </summary>
    public void EmmitLightning(ItemCoords coords, LightType type, int[] countToSides)
    {
        var point = GetPositionByItemCoords(coords);

        switch (type)
        {
            case LightType.Horizontal:
                // Rotation in degrees follows the direction: 0 is right, 180 left, 90 down and 270
                // up.
                EmmitLineEffect(PrepareLineParticle(0, point, Vector3.right, countToSides[2]));
                EmmitLineEffect(PrepareLineParticle(180, point, Vector3.left, countToSides[0]));
                break;
            case LightType.Vertical:
                EmmitLineEffect(PrepareLineParticle(90, point, Vector3.down, countToSides[1]));
                EmmitLineEffect(PrepareLineParticle(270, point, Vector3.up, countToSides[3]));
                break;
            case LightType.Cross:
                EmmitLineEffect(PrepareLineParticle(0, point, Vector3.right, countToSides[2]));
                EmmitLineEffect(PrepareLineParticle(180, point, Vector3.left, countToSides[0]));
                EmmitLineEffect(PrepareLineParticle(90, point, Vector3.down, countToSides[1]));
                EmmitLineEffect(PrepareLineParticle(270, point, Vector3.up, countToSides[3]));
                break;
        }

        var pExpolde = new ParticleSystem.Particle
        {
            position = point,
            rotation = 0,
            size = LineExpolde.startSize,
            color = LineExpolde.startColor,
            startLifetime = LineExpolde.startLifetime,
            lifetime = LineExpolde.startLifetime
        };

        LineExpolde.Emit(pExpolde);
    }

    /// <summary>
    /// Two particles on the RootsExplode system, one up-right and one up-left, each at about 49.5
    /// units per second.
    /// </summary>
    public void EmmitRootsExplode(ItemCoords coords)
    {
        var point = GetPositionByItemCoords(coords);

        var p1 = new ParticleSystem.Particle
        {
            position = point,
            rotation = 0,
            size = RootsExplode.startSize,
            color = RootsExplode.startColor,
            startLifetime = RootsExplode.startLifetime,
            lifetime = RootsExplode.startLifetime,
            velocity = (Vector3.up + Vector3.right) / 2 * 70
        };

        var p2 = new ParticleSystem.Particle
        {
            position = point,
            rotation = 0,
            size = RootsExplode.startSize,
            color = RootsExplode.startColor,
            startLifetime = RootsExplode.startLifetime,
            lifetime = RootsExplode.startLifetime,
            velocity = (Vector3.up + Vector3.left) / 2 * 70
        };

        RootsExplode.Emit(p1);
        RootsExplode.Emit(p2);
    }

    /// <summary>
    /// Emits the prepared particle once; the loop makes a single pass.
    /// </summary>
    private void EmmitLineEffect(ParticleSystem.Particle particle)
    {
        for (int i = 0; i < 1; i++)
        {
            LineEffect.Emit(particle);
        }
    }

    /// <summary>
    /// Lifetime is 0.075 seconds per tile, so a line covering 4 tiles lives 0.3 seconds. The speed
    /// is fixed at LineEffect.startSpeed, so the distance travelled grows with the tile count.
    /// Without a count, FIELD_SIZE tiles are assumed.
    /// </summary>
    private ParticleSystem.Particle PrepareLineParticle(int rotation, Vector3 pos, Vector3 vel, int tilesToCover = Constants.FIELD_SIZE)
    {
        return new ParticleSystem.Particle
        {
            position = pos,
            rotation = rotation,
            size = LineEffect.startSize,
            color = LineEffect.startColor,
            startLifetime = 0.075f * tilesToCover,
            lifetime = 0.075f * tilesToCover,
            velocity = vel * LineEffect.startSpeed
        };
    }

    /// <summary>
    /// Builds four diagonal particles from Conch[0..3] whatever the level, so those four systems
    /// must exist. Level 1 emits each particle on its own system. Level 2 moves them 15 units out
    /// along their diagonals and emits all four on Conch[4]. Level 3 emits only the down-right
    /// particle on Conch[5], and any other level emits nothing.
    /// </summary>
    public void EmmitUpperBlock(ItemCoords coords, int level = 1)
    {
        var point = GetPositionByItemCoords(coords);

        var p1 = new ParticleSystem.Particle
        {
            position = point,
            size = Conch[0].startSize,
            color = Conch[0].startColor,
            startLifetime = Conch[0].startLifetime,
            lifetime = Conch[0].startLifetime,
            velocity = (Vector3.up + Vector3.left) / 2 * UnityEngine.Random.Range(90f, 120f)
        };

        var p2 = new ParticleSystem.Particle
        {
            position = point,
            size = Conch[1].startSize,
            color = Conch[1].startColor,
            startLifetime = Conch[1].startLifetime,
            lifetime = Conch[1].startLifetime,
            velocity = (Vector3.up + Vector3.right) / 2 * 70
        };

        var p3 = new ParticleSystem.Particle
        {
            position = point,
            size = Conch[2].startSize,
            color = Conch[2].startColor,
            startLifetime = Conch[2].startLifetime,
            lifetime = Conch[2].startLifetime,
            velocity = (Vector3.down + Vector3.right) / 2 * 60
        };

        var p4 = new ParticleSystem.Particle
        {
            position = point,
            size = Conch[3].startSize,
            color = Conch[3].startColor,
            startLifetime = Conch[3].startLifetime,
            lifetime = Conch[3].startLifetime,
            velocity = (Vector3.down + Vector3.left) / 2 * 60
        };

        if (level == 1)
        {
            Conch[0].Emit(p1);
            Conch[1].Emit(p2);
            Conch[2].Emit(p3);
            Conch[3].Emit(p4);
        }
        else if (level == 2)
        {
            // Particle is a struct held in a local, so this changes only the copy that is about to
            // be emitted.
            p1.position += new Vector3(-15, 15); 
            p2.position += new Vector3(15, 15); 
            p3.position += new Vector3(15, -15);
            p4.position += new Vector3(-15, -15);

            Conch[4].Emit(p1);
            Conch[4].Emit(p2);
            Conch[4].Emit(p3);
            Conch[4].Emit(p4);
        }
        else if (level == 3)
        {
            Conch[5].Emit(p3);
        }
    }
}
