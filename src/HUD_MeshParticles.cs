/*
 * Emits particles on the CPU as one quad each within a single mesh. Start allocates per-particle
 * arrays and two meshes that share UVs and triangle indices, and OnEnable clears colours and
 * resets the timers. Each Update swaps to the other mesh and its vertex and colour buffers. It
 * spawns particles in ring order through SetupParticle as the emit window progresses, then applies
 * gravity, fade and spin. The transformed quad corners are written into the current buffer before
 * it is assigned to the MeshFilter. Non-repeating emitters stop rendering once lifetime counts
 * down to zero.
 */
using ZALVATIA;
using UnityEngine;

public sealed class HUD_MeshParticles : MonoBehaviour
{
    public int NumberParticles = 2;
    private Vector3[] newVertices1;
    private Vector3[] newVertices2;
    /// <summary>
    /// Four corners per quad, so every per-vertex array is NumberParticles * 4 long.
    /// </summary>
    private int verticesNeeded = 4;
    private Vector2[] newUV;
    private int[] newTriangles;
    private MeshFilter meshFilter;
    /// <summary>
    /// The two meshes are used in turn, selected by MeshSwitch.
    /// </summary>
    private Mesh[] MyMesh;
	private Vector3[]	Pos,Roto,Scl;
	private Color[]		ParticleColors,meshColors1,meshColors2;
	public	Color		ColorRangeStart1,ColorRangeStart2;
	private float[]		DecaySpeeds;
    private float lifetime;
    private int CurrentActiveParticles;
    /// <summary>
    /// Holds only 0 or 1 and is flipped with XOR each frame.
    /// </summary>
    private int MeshSwitch;
    private float[] RandomPartRot;
	
    public float	SpeedMin = 0.01f;
	public float	SpeedMax = 0.02f;
	public float	DecaySpeedMin = 1f;
    public float	DecaySpeedMax = 2f;
    public float	GravityMult = 1f;
	public float	ScaleMin = 0.1f;
	public float	ScaleMax = 1f;
	public float	Spread = 180f;

	private Vector3[] Speed;	
	private Vector3[] vertlist;	
	public	Vector3 MoveAll = new Vector3(0f,0f,0f);	
	public	bool	Emmit = true;
	public	GameObject AlphaPapa;
    public float EmmitLifetime;
    private float CurrentEmmitLifetime;
    /// <summary>
    /// Next slot to fill. It wraps to 0, so spawning more than NumberParticles overwrites the
    /// oldest slots.
    /// </summary>
    private int indx;
    public bool RepeatForever;
    public bool AlignToDir;
    public float InitialRnd;  //Picks a random direction to start pointing toward up to what ever this value is.
    public float RndRotSpeed;  //Adds a random spin speed between -this and this
    private Renderer myRenderer;


    void Start()
    {
        // A Renderer must already be on the object. Only the MeshFilter is added here.
        myRenderer = renderer;

        // allocate space
        MyMesh = new Mesh[2];
        indx = 0;
        ParticleColors = new Color[NumberParticles];
        meshColors1 = new Color[verticesNeeded * NumberParticles];
        meshColors2 = new Color[verticesNeeded * NumberParticles];
        DecaySpeeds = new float[NumberParticles];
        Speed = new Vector3[NumberParticles];
        meshFilter = (MeshFilter)gameObject.AddComponent(typeof(MeshFilter));

        // create a new Mesh and populate with the data
        MyMesh[0] = new Mesh();
        MyMesh[1] = new Mesh();

        meshFilter.sharedMesh = MyMesh[0];
        Pos = new Vector3[NumberParticles];
        Roto = new Vector3[NumberParticles];
        Scl = new Vector3[NumberParticles];
        RandomPartRot = new float[NumberParticles];

        newVertices1 = new Vector3[verticesNeeded * NumberParticles];
        newVertices2 = new Vector3[verticesNeeded * NumberParticles];
        newUV = new Vector2[verticesNeeded * NumberParticles];
        // Six indices per particle make two triangles per quad.
        newTriangles = new int[3 * 2 * NumberParticles];

        vertlist = new Vector3[4];

        // Unit quad corners in top-left, top-right, bottom-right, bottom-left order, matching the
        // UVs below.
        vertlist[0] = new Vector3(-1f, 1f, 0f);
        vertlist[1] = new Vector3(1f, 1f, 0f);
        vertlist[2] = new Vector3(1f, -1f, 0f);
        vertlist[3] = new Vector3(-1f, -1f, 0f);

        for (int i = 0; i < NumberParticles; i++)
        {
            newUV[i * verticesNeeded + 0] = new Vector2(0, 1);
            newUV[i * verticesNeeded + 1] = new Vector2(1, 1);
            newUV[i * verticesNeeded + 2] = new Vector2(1, 0);
            newUV[i * verticesNeeded + 3] = new Vector2(0, 0);


            // The triangles are 0-1-2 and 2-3-0 within each quad. Particle 1, for example, uses
            // vertices 4, 5, 6 and 6, 7, 4.
            newTriangles[i * 3 * 2 + 0] = i * verticesNeeded + 0;
            newTriangles[i * 3 * 2 + 1] = i * verticesNeeded + 1;
            newTriangles[i * 3 * 2 + 2] = i * verticesNeeded + 2;
            newTriangles[i * 3 * 2 + 3] = i * verticesNeeded + 2;
            newTriangles[i * 3 * 2 + 4] = i * verticesNeeded + 3;
            newTriangles[i * 3 * 2 + 5] = i * verticesNeeded + 0;
        }

        // Called directly because Unity runs OnEnable before Start on the first enable, when
        // meshFilter is still null and the guard below returns early.
        OnEnable();
    }

    void OnEnable()
    {
        if (meshFilter == null) return;

        // Zero alpha marks a slot as dead, and Update collapses dead slots to the origin.
        Color col = new Color(0, 0, 0, 0);
        for (int i = 0; i < NumberParticles; i++)
        {
            ParticleColors[i] = col;
            meshColors1[i * verticesNeeded + 0] = col;
            meshColors1[i * verticesNeeded + 1] = col;
            meshColors1[i * verticesNeeded + 2] = col;
            meshColors1[i * verticesNeeded + 3] = col;
            meshColors2[i * verticesNeeded + 0] = col;
            meshColors2[i * verticesNeeded + 1] = col;
            meshColors2[i * verticesNeeded + 2] = col;
            meshColors2[i * verticesNeeded + 3] = col;
        }

        MyMesh[0].vertices = newVertices1;
        MyMesh[0].colors = meshColors1;
        MyMesh[0].uv = newUV;
        MyMesh[0].triangles = newTriangles;

        MyMesh[1].vertices = newVertices2;
        MyMesh[1].colors = meshColors2;
        MyMesh[1].uv = newUV;
        MyMesh[1].triangles = newTriangles;
		

        if (RepeatForever)
        {
            // Repeating emitters use -1, which is never decremented, so the update block below
            // always runs.
            lifetime = -1f;
        }
        else
        {
            // Time for the highest start alpha to fade at the slowest decay rate, plus the emit
            // window. With alphas 1 and 0.5, decay 1 to 2 and EmmitLifetime 2, this gives 1 * 1 /
            // 1 + 0.01 + 2 = 3.01 s.
            lifetime = Math.Max(ColorRangeStart1.a, ColorRangeStart2.a) * (1 / Math.Min(DecaySpeedMin, DecaySpeedMax)) + 0.01f + EmmitLifetime;
        }
        CurrentEmmitLifetime = 0;

        CurrentActiveParticles = 0;
    }

    void Update()
    {
        MeshSwitch ^= 1;
        Vector3[] newVertices = MeshSwitch == 0 ? newVertices1 : newVertices2;
        Color[] meshColors = MeshSwitch == 0 ? meshColors1 : meshColors2;

        // With EmmitLifetime of 0 or less, all particles are spawned on the first emitting frame.
        int chosenNumber = NumberParticles;

        if (Emmit)
        {
            if (EmmitLifetime > 0)
            {
                CurrentEmmitLifetime += Time.deltaTime;
                float EmmitLifeRatio = CurrentEmmitLifetime / EmmitLifetime;
                if (!RepeatForever)
                {
                    EmmitLifeRatio = Math.Min(EmmitLifeRatio, 1f);
                }
                // Emits particles over the emit window, for example 10 particles halfway through
                // gives 5, and all of them at the end of it.
                chosenNumber = (int)Mathf.Floor(NumberParticles * EmmitLifeRatio);
            }

            if (chosenNumber > CurrentActiveParticles)
            {
                // SetupParticle fills slot indx, not iam, so new particles continue in ring order.
                for (int iam = CurrentActiveParticles; iam < chosenNumber; iam++)
                {
					SetupParticle();		
                    
                }
                CurrentActiveParticles = chosenNumber;
            }
        }

        if (RepeatForever)
        {
            if (CurrentEmmitLifetime > EmmitLifetime)
            {
                // Subtracting rather than zeroing keeps the leftover time. Resetting the count
                // makes the next cycle spawn over the slots again.
                CurrentEmmitLifetime -= EmmitLifetime;
                CurrentActiveParticles = 0;
            }
            myRenderer.enabled = true;
        }
        else
        {
            // A non-repeating emitter hides itself once lifetime has run down to 0.
            myRenderer.enabled = lifetime > 0;
        }

        // Once lifetime reaches 0, the particles stop moving and the meshes are no longer updated.
        if (lifetime!=0)
		{
			float AlphaMult = 1f;
			if(AlphaPapa!=null)
			{
				AlphaMult = AlphaPapa.transform.localScale.z;
				// The z scale of AlphaPapa scales alpha, and values above 1 are mirrored, so 1.2
				// becomes 0.8.
				if(AlphaMult>1)AlphaMult = 2f - AlphaMult;
			}
			
            for (int iam = 0; iam < NumberParticles; iam++)
            {
                if (ParticleColors[iam].a > 0f)
                {
                    ParticleColors[iam].a = Math.Max(0, ParticleColors[iam].a - DecaySpeeds[iam] * Time.deltaTime);
                    Color ParticleColor = ParticleColors[iam];
					ParticleColor.a*=AlphaMult;
					
					
					// Gravity reduces the vertical speed each frame. MoveAll is added whole every
					// frame, with no deltaTime scaling.
					Speed[iam].y-= GravityMult*Time.deltaTime;
					Vector3 Disp = (Speed[iam] * Time.deltaTime);
					Pos[iam] = Pos[iam] + Disp + MoveAll;
                    Matrix4x4 mat = new Matrix4x4();
					
					// Rot is copied before the spin is added, so the alignment angle below applies
					// to this frame only and never builds up in Roto.
					Vector3 Rot = Roto[iam];
					Roto[iam].z+= RandomPartRot[iam] * Time.deltaTime;
					if (AlignToDir)
					{
						// Adds the direction of this frame's movement, in degrees, so the quad
						// points along its path.
						Rot.z+= Math.RadToDeg( Math.Atan2f(Disp.y,Disp.x) );
					}
					Quaternion qr = Quaternion.Euler(Rot);
					
                    // The corners are at ±1, so a particle is 2 * scale units wide.
                    mat.SetTRS(Pos[iam], qr, Scl[iam]);

                    for (int i = 0; i < verticesNeeded; i++)
                    {
                        newVertices[iam * verticesNeeded + i] = mat.MultiplyPoint3x4(vertlist[i]);

                        meshColors[iam * verticesNeeded + i] = ParticleColor;
                    }
                }
                else
                {
                    for (int i = 0; i < verticesNeeded; i++)
                    {
                        newVertices[iam * verticesNeeded + i] = Vector3.zero;
                    }
                }
            }
            MyMesh[MeshSwitch].vertices = newVertices;
            MyMesh[MeshSwitch].colors = meshColors;
            meshFilter.sharedMesh = MyMesh[MeshSwitch];

            if (!RepeatForever)
            {
                lifetime = Math.Max(0, lifetime - Time.deltaTime);
            }
        }
		
	}
	
	void SetupParticle()
	{		
		Vector3 Speedorg,SpeedDir;
		
		ColourHSV StartH = new ColourHSV(ColorRangeStart1);        
        ColourHSV StartH2 = new ColourHSV(ColorRangeStart2);

        float LerpVal = Random.Range(0f, 1f);
        // The colour is picked at a random point between the two start colours, interpolating in
        // HSV.
        ColourHSV StartH3 = new ColourHSV(Mathf.Lerp(StartH.h, StartH2.h, LerpVal),
                                          Mathf.Lerp(StartH.s, StartH2.s, LerpVal),
                                          Mathf.Lerp(StartH.v, StartH2.v, LerpVal),
                                          Mathf.Lerp(StartH.a, StartH2.a, LerpVal));
        StartH3.ToColour(out ParticleColors[indx]);
        // Alpha is set separately from the two RGBA start colours, using the same random fraction.
        ParticleColors[indx].a = Mathf.Lerp(ColorRangeStart1.a, ColorRangeStart2.a, LerpVal);

		Speedorg = new Vector3(0,Random.Range(SpeedMin,SpeedMax),0 );
		SpeedDir = new Vector3(0,0,Random.Range(-Spread,Spread) );
		// The upward speed is rotated about z by up to ±Spread degrees. A Spread of 180 allows any
		// direction in the XY plane, and 0 sends particles straight up.
		Speed[indx] = Quaternion.Euler(SpeedDir) * Speedorg;	
        DecaySpeeds[indx] = Random.Range(DecaySpeedMin, DecaySpeedMax);

        // Each particle starts at the emitter's local origin.
        Pos[indx] = new Vector3(0, 0, 0);
        Roto[indx] = new Vector3(0,0,Random.Range(0,InitialRnd) );
        float scaleTemp = Random.Range(ScaleMin, ScaleMax);
        Scl[indx] = new Vector3(scaleTemp, scaleTemp, 1);
        RandomPartRot[indx] = Random.Range(-RndRotSpeed, RndRotSpeed);

        indx++;
        if (indx >= NumberParticles) indx = 0;
    }
}
