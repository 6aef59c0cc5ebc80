/*
 * Animates a beam effect built from four procedural meshes: two wavy strips (left and right) and
 * two quads (main and back). Start sets up the UV rectangles, meshes and renderers, and Play shows
 * the renderers. Each Update then grows _realLength and _realAngle, fades a shared vertex alpha in
 * and out, and rebuilds all four meshes. When the length reaches Length the state resets; outside
 * TestMode the renderers are then hidden and playback stops, while TestMode loops.
 */
using System;
using UnityEngine;
public class LightingEffect : MonoBehaviour
{
	public float MaxAngle = 360f;

	public float Length = 100f;

	public float Witdh = 30f;

	public float Amp = 30f;

	public float Speed = 50f;

	public MeshFilter LeftBeam;

	public MeshFilter RightBeam;

	public MeshFilter MainBeam;

	public MeshFilter Back;

	public MeshRenderer Rnderer;

	public float Attenuation;

	public float AttenuationSize;

	private float dX;

	private float _realLength;

	private float _realAngle;

	private float _factor;

	private Vector2 _offset;

	private Vector2 _end;

	private Vector2 _mainBeamOffset;

	private Vector2 _mainBeamEnd;

	private Vector2 _backBeamOffset;

	private Vector2 _backBeamEnd;

	private float[] _distortion;

	private bool _isPlayed;

	private Renderer[] _renderers;

	private Color _currentColor;

	private Color _defaultColor;

	private float _colorSpeed;

	private float _addX;

	public bool TestMode;

	private void Start()
	{
		// Offsets and sizes are multiplied by _factor (1/512) before use as UV coordinates. Each
		// end is its offset plus a size, so the strip's UV box spans 37 by -37 scaled units.
		this._factor = 0.001953125f;
		this._offset = new Vector2(61f * this._factor, 252f * this._factor);
		this._end = this._offset + new Vector2(37f, -37f) * this._factor;
		this._mainBeamOffset = new Vector2(28f, 256f) * this._factor;
		this._mainBeamEnd = this._mainBeamOffset + new Vector2(35f, -40f) * this._factor;
		this._backBeamOffset = new Vector2(0f, 906f) * this._factor;
		this._backBeamEnd = this._backBeamOffset + new Vector2(13f, -32f) * this._factor;
		this._distortion = new float[32];
		this.RandomizeDistortion();
		this.dX = this._realLength / 64f;
		this.LeftBeam.mesh = new Mesh();
		this.RightBeam.mesh = new Mesh();
		this.MainBeam.mesh = new Mesh();
		this.Back.mesh = new Mesh();
		this._renderers = new Renderer[4];
		this._renderers[0] = this.LeftBeam.GetComponent<Renderer>();
		this._renderers[1] = this.RightBeam.GetComponent<Renderer>();
		this._renderers[2] = this.MainBeam.GetComponent<Renderer>();
		this._renderers[3] = this.Back.GetComponent<Renderer>();
		this._defaultColor = new Color(1f, 1f, 1f, 0f);
		// Alpha rates scale with Speed / Length, so a faster cycle also fades faster.
		this._colorSpeed = this.Speed / this.Length;
		this._currentColor = this._defaultColor;
		// Outside TestMode the effect starts hidden and waits for Play; in TestMode it plays
		// immediately.
		if (!this.TestMode)
		{
			this.EnableRenderers(false);
		}
		else
		{
			this._isPlayed = true;
		}
	}

	private void RandomizeDistortion()
	{
		// Fills pairs of entries with one shared random value in the range ±Amp/4, leaving the
		// first pair at zero.
		for (int i = 0; i < this._distortion.Length; i += 2)
		{
			if (i != 0)
			{
				float offset = UnityEngine.Random.Range(-this.Amp / 4f, this.Amp / 4f);
				this._distortion[i] = offset;
				this._distortion[i + 1] = offset;
			}
		}
	}

	private void Update()
	{
		if (this._isPlayed)
		{
			// Length grows at Speed per second and the wave phase at twice that rate. With the
			// defaults (Length 100, Speed 50, so _colorSpeed 0.5) a cycle lasts 2 s: alpha rises
			// by 1.5 per second until the length passes about 66.7, then falls by 2.5 per second.
			if (this._realLength < this.Length)
			{
				this._realLength += Time.deltaTime * this.Speed;
				this._realAngle += Time.deltaTime * this.Speed * 2f;
				if (this._realLength < this.Length * 2f / 3f)
				{
					this._currentColor += new Color(0f, 0f, 0f, Time.deltaTime * this._colorSpeed * 3f);
				}
				else
				{
					this._currentColor -= new Color(0f, 0f, 0f, Time.deltaTime * this._colorSpeed * 5f);
				}
			}
			else
			{
				// On completion every value returns to its start state so the next run begins
				// fresh; the meshes are still rebuilt this frame at zero length.
				this._realLength = 0f;
				this._realAngle = 0f;
				this.RandomizeDistortion();
				this._currentColor = this._defaultColor;
				this._addX = 0f;
				if (!this.TestMode)
				{
					this._isPlayed = false;
					this.EnableRenderers(false);
				}
			}
			this.dX = this._realLength / 64f;
			this.RefreshBeam(this.LeftBeam.mesh, false);
			this.RefreshBeam(this.RightBeam.mesh, true);
			this.RefreshMainBeam(this.MainBeam.mesh);
			this.RefreshBackBeam(this.Back.mesh);
		}
	}

	private void RefreshBeam(Mesh mesh, bool right)
	{
		// Builds a strip of 64 vertices as 32 lower/upper pairs that share an x position, centred
		// on the sine wave from GetAmp. A startAngle of 90 versus 270 makes the two strips mirror
		// images: at x 0 one starts at +Amp and the other at -Amp.
		Vector3[] vertices = new Vector3[64];
		Vector2[] uv = new Vector2[vertices.Length];
		Color[] colors = new Color[64];
		int segments = vertices.Length - 2;
		int[] triangles = new int[(vertices.Length / 2 - 1) * 6];
		float startAngle = 90f;
		if (right)
		{
			startAngle = 270f;
		}
		for (int i = 0; i < vertices.Length; i++)
		{
			// Width tapers linearly along the strip and is clamped at zero; for example, with
			// AttenuationSize 1, vertex 32 gets half of Witdh.
			float width = this.Witdh * (vertices.Length - i * this.AttenuationSize) / vertices.Length;
			if (width < 0f)
			{
				width = 0f;
			}
			if (i % 2 == 0)
			{
				// Even vertices form the lower edge. Odd vertices form the upper edge of the same
				// column, since (i - 1) for an odd i is its even partner.
				vertices[i] = new Vector3(i * this.dX + this._addX, this.GetAmp(i + this._addX, segments, startAngle) - width / 2f, 0f);
				uv[i] = new Vector2(this._offset.x, this._end.y);
			}
			else
			{
				vertices[i] = new Vector3((i - 1) * this.dX + this._addX, this.GetAmp((i - 1) + this._addX, segments, startAngle) + width / 2f, 0f);
				uv[i] = new Vector2(this._end.x, this._offset.y);
			}
			colors[i] = this._currentColor;
		}
		// Produces 62 triangles over the 32 pairs. Because j = 3 * triangle, j is even exactly for
		// even triangles, and those odd triangles are wound in reverse so that all of them face
		// the same way.
		for (int j = 0; j < triangles.Length; j += 3)
		{
			int triangle = j / 3;
			if (j % 2 == 0)
			{
				triangles[j] = triangle;
				triangles[j + 1] = triangle + 1;
				triangles[j + 2] = triangle + 2;
			}
			else
			{
				triangles[j] = triangle + 2;
				triangles[j + 1] = triangle + 1;
				triangles[j + 2] = triangle;
			}
		}
		mesh.vertices = vertices;
		mesh.triangles = triangles;
		mesh.uv = uv;
		mesh.RecalculateNormals();
		mesh.colors = colors;
	}

	private void RefreshMainBeam(Mesh mesh)
	{
		// A single quad of height Amp from x 0 to _realLength. The vertices at _realLength get
		// half the current alpha, so the quad fades toward that end.
		float height = this.Amp;
		Color[] colors = new Color[]
		{
			this._currentColor,
			this._currentColor,
			new Color(1f, 1f, 1f, this._currentColor.a / 2f),
			new Color(1f, 1f, 1f, this._currentColor.a / 2f)
		};
		Vector3[] vertices = new Vector3[]
		{
			new Vector3(0f, -height / 2f, 0f),
			new Vector3(0f, height / 2f, 0f),
			new Vector3(this._realLength, -height / 2f, 0f),
			new Vector3(this._realLength, height / 2f, 0f)
		};
		Vector2[] uv = new Vector2[]
		{
			this._mainBeamOffset,
			new Vector2(this._mainBeamOffset.x, this._mainBeamEnd.y),
			new Vector2(this._mainBeamEnd.x, this._mainBeamOffset.y),
			this._mainBeamEnd
		};
		// The two triangles, 0-1-2 and 3-2-1, share the edge between vertices 1 and 2.
		int[] triangles = new int[]
		{
			0,
			1,
			2,
			3,
			2,
			1
		};
		mesh.vertices = vertices;
		mesh.uv = uv;
		mesh.triangles = triangles;
		mesh.colors = colors;
		mesh.RecalculateNormals();
	}

	private void RefreshBackBeam(Mesh mesh)
	{
		// The same quad as the main beam at twice the height, with its own UV rectangle.
		float height = this.Amp * 2f;
		Color[] colors = new Color[]
		{
			this._currentColor,
			this._currentColor,
			new Color(1f, 1f, 1f, this._currentColor.a / 2f),
			new Color(1f, 1f, 1f, this._currentColor.a / 2f)
		};
		Vector3[] vertices = new Vector3[]
		{
			new Vector3(0f, -height / 2f, 0f),
			new Vector3(0f, height / 2f, 0f),
			new Vector3(this._realLength, -height / 2f, 0f),
			new Vector3(this._realLength, height / 2f, 0f)
		};
		Vector2[] uv = new Vector2[]
		{
			this._backBeamOffset,
			new Vector2(this._backBeamOffset.x, this._backBeamEnd.y),
			new Vector2(this._backBeamEnd.x, this._backBeamOffset.y),
			this._backBeamEnd
		};
		int[] triangles = new int[]
		{
			0,
			1,
			2,
			3,
			2,
			1
		};
		mesh.vertices = vertices;
		mesh.uv = uv;
		mesh.triangles = triangles;
		mesh.colors = colors;
		mesh.RecalculateNormals();
	}

	private float GetAmp(float i, int segments, float startAngle)
	{
		// angleStep spreads the current phase over segments. falloff shrinks the amplitude along
		// the strip and is clamped at 0; for example, Attenuation 1 with 62 segments gives half
		// amplitude at i = 31.
		float angleStep = this._realAngle / segments;
		float falloff = (segments - i * this.Attenuation) / segments;
		if (falloff < 0f)
		{
			falloff = 0f;
		}
		return Mathf.Sin(Mathf.Deg2Rad * (i * angleStep + startAngle)) * this.Amp * falloff;
	}

	/// <summary>
	/// Ignored while the effect is already playing. The previous run's meshes are destroyed and new
	/// ones created, so that geometry from the previous run is dropped.
	/// </summary>
	public void Play()
	{
		if (!this._isPlayed)
		{
			this._isPlayed = true;
			Destroy(this.LeftBeam.mesh);
			Destroy(this.RightBeam.mesh);
			Destroy(this.MainBeam.mesh);
			Destroy(this.Back.mesh);
			this.LeftBeam.mesh = new Mesh();
			this.RightBeam.mesh = new Mesh();
			this.MainBeam.mesh = new Mesh();
			this.Back.mesh = new Mesh();
			this.EnableRenderers(true);
			this._currentColor = this._defaultColor;
		}
	}

	/// <summary>
	/// Uses the renderers cached in Start.
	/// </summary>
	private void EnableRenderers(bool enabled)
	{
		for (int i = 0; i < this._renderers.Length; i++)
		{
			this._renderers[i].enabled = enabled;
		}
	}
}
