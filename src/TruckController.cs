/*
 * Drives a 2D truck in Unity as either the player's vehicle or a path-following opponent,
 * depending on controlss. Each physics step, auto mode samples the path with raycasts and sets
 * velocity directly, while user mode reads touch or keyboard input, pushes the body only when the
 * back wheel touches ground, burns fuel, and drives engine pitch and exhaust effects. Both modes
 * then share a grounded check that fails the run after more than 5 seconds airborne. Pause,
 * FinishRace and Crash set flags that FixedUpdate reads first, and Crash schedules ExplodeTruck to
 * scatter the wheels. Flip1 and Flip2 swap in dummy wheels and disable the joints for a
 * half-second tween, and SetToNormal restores both and counts a stunt.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using System.Collections.Generic;

/// <summary>
/// user selects the input-driven branch and registers the truck as the static player; auto selects
/// the raycast path follower.
/// </summary>
public enum CONTROLS{
  user,
  auto,
}
public class TruckController :  MonoBehaviour {
  /// <summary>
  /// Assigned in Awake by each user-controlled truck, so with several the last one to wake wins.
  /// </summary>
  public static TruckController player;
	[HideInInspector] public Rigidbody2D rb;
  /// <summary>
  /// Capped at 100 by RefillFuel and drained per physics step in user mode; at or below zero the
  /// truck stops and the out-of-fuel UI appears.
  /// </summary>
  public float fuel = 100;
	private CircleCollider2D bkcol,frcol;
  /// <summary>
  /// Index 0 holds the path point under a spot behind the truck, index 1 under a spot ahead.
  /// </summary>
  private Vector3[] pathPoints = new Vector3[2];
	[Header("Player Properties")]
	public int Acceleration = 150;
	private float forwardMul;
	public float TiltingMul;
	private MobileControls mc;
	public CONTROLS controlss;
	[Header("Opponent Properties")]
  public float MaxSpeed = 10;
  public float MinSpeed;
  /// <summary>
  /// Grows by 0.5 per grounded physics step, clamped to 0..MaxSpeed, and drops back to MinSpeed
  /// whenever path lies within 7 units ahead.
  /// </summary>
  private float aispeed;
  [Header("Effects")]
  public ParticleSystem fireEff1;
  public ParticleSystem fireEff2;
  public ParticleSystem DustEff;
  private bool _iscrashed,_paused;
  public GameObject exp;
  public AudioSource idleAudio;
  public AudioSource accelAudio;
  private List<GameObject> wheels;
  /// <summary>
  /// Counts consecutive physics steps in which horizontal velocity is at most 0.01; the 51st
  /// triggers a reset.
  /// </summary>
  private int autocounter;
  private float pitch;
  private float airTime;
  public bool isGrounded;
  public bool isEnableFireEffect=true;

  [SerializeField]
  private GameObject frontWheels,rareWheels,dummyWheels;
  [SerializeField]
  public WheelJoint2D joint1,joint2;

    /// <summary>
    /// The children BackWheel and FrontWheel must exist, since their colliders are used for every
    /// ground probe.
    /// </summary>
    private void Awake() {
      	rb = GetComponent<Rigidbody2D>();
      bkcol = transform.FindChild("BackWheel").GetComponent<CircleCollider2D>();
      frcol = transform.FindChild("FrontWheel").GetComponent<CircleCollider2D>();
      if( controlss == CONTROLS.user) {
        mc = FindObjectOfType<MobileControls>();
        player = this;
        if (mc == null) {
          Debug.LogError("Mobile Controls Not Found");
        }
        else
          mc.SetPlayerFuelGUI(fuel);
      }
    }
    private void OnEnable()
    {
      if( controlss == CONTROLS.user) {
       // Audio sources are created only for user trucks, and the user branch of FixedUpdate reads
       // both without null checks. The acceleration clip starts unless muted; idle is started
       // later by FixedUpdate when the truck is slow.
       accelAudio = gameObject.AddComponent<AudioSource>();
       accelAudio.loop = true;
       accelAudio.playOnAwake = true;
       accelAudio.clip = SoundManager.obj.source2clips[1];
       accelAudio.volume = 1;
       if (!SoundManager.ismutesound)
         accelAudio.Play ();
       idleAudio = gameObject.AddComponent<AudioSource>();
       idleAudio.loop = true;
       idleAudio.playOnAwake = true;
       idleAudio.clip = SoundManager.obj.source2clips[0];
       idleAudio.volume = 1;
      }
    }

    public void stopAllSounds(){
      if (idleAudio) {
        idleAudio.Stop ();
      }
      if (accelAudio) {
        accelAudio.Stop ();
      }
      Debug.Log ("-->> stop AllVehicle Sounds");
    }

    public void playAllSounds(){
      if (SoundManager.ismutesound) {
        return;
      }
      if (idleAudio) {
        idleAudio.Play ();
      }
      if (accelAudio) {
        accelAudio.Play ();
      }
      Debug.Log ("-->> playAll AllVehicle Sounds");
    }

    public void ExplodeTruck()
    {
        // The explosion spawns 2 units below the truck and is destroyed after 3 seconds.
        GameObject g = Instantiate(exp, this.transform.position - new Vector3(0, 2, 0), Quaternion.identity) as GameObject;
        Destroy(g, 3f);
        Destroy(GetComponent<WheelJoint2D>());
        // Applying the upward force 300 units below the center also produces a large torque, so
        // the body tumbles.
        rb.AddForceAtPosition(new Vector2(50, 20000), new Vector2(transform.position.x, transform.position.y - 300));
        wheels = new List<GameObject>();
        GetWheels(this.gameObject);
        for (int i = 0; i < wheels.Count; i++)
        {
            wheels[i].AddComponent<CircleCollider2D>();
            // Unparenting before adding a Rigidbody2D lets each wheel fly independently; the push
            // is between -1000 and 1000 sideways and 1000 up, with torque between -300 and 300.
            wheels[i].transform.parent = null;
            wheels[i].AddComponent<Rigidbody2D>();
            wheels[i].GetComponent<Rigidbody2D>().AddForce(new Vector2(Random.Range(-1f, 1f), 1) * 1000f);
            wheels[i].GetComponent<Rigidbody2D>().AddTorque(Random.Range(-1f, 1f) * 300f);
            Destroy(wheels[i], 2f);
        }
    }

    /// <summary>
    /// Depth-first search that includes g itself; wheels must already be a list, which ExplodeTruck
    /// ensures.
    /// </summary>
    void GetWheels(GameObject g)
    {
        if (g.name == "wheel")
            wheels.Add(g);

        for (int i = 0; i < g.transform.childCount; i++)
            GetWheels(g.transform.GetChild(i).gameObject);
    }
    /// <summary>
    /// While _paused, FixedUpdate returns at once; rotation is frozen on the body the back wheel
    /// collider is attached to.
    /// </summary>
    public void Pause()
    {
        _paused = true;
        if (fireEff1)
            fireEff1.gameObject.SetActive(false);
        if (fireEff2)
            fireEff2.gameObject.SetActive(false);
        bkcol.attachedRigidbody.freezeRotation = true;
    }

    public void FinishRace(){
    rb.velocity = Vector2.zero;
    Pause();
    }

    public void PauseExit()
    {
        _paused = false;
        bkcol.attachedRigidbody.freezeRotation = false;
    }
    /// <summary>
    /// The explosion is called by its method name as a string after 0.2 seconds, so renaming
    /// ExplodeTruck silently stops it.
    /// </summary>
    public void Crash()
    {
        // Setting GameManager.isPause also stops the long-airtime check from failing the run.
        _iscrashed = true;
        GameManager.isPause = true;
        Invoke("ExplodeTruck", 0.2f);
        CamFollow2D.instance.StopCam();
    }

    public void RefillFuel()
    {
        // For example 75 becomes 115 and is capped at 100.
        fuel += 40f;
        if (fuel > 100)
            fuel = 100f;
    }
    void FixedUpdate()
    {
        if (_paused)
            return;
       if ( controlss == CONTROLS.auto) {
        Vector3 ray1 = transform.position + new Vector3(-5, 5, 0);
        Vector3 ray2 = transform.position + new Vector3(5, 5, 0);
        // Both rays start 5 units up and 5 units behind or ahead, and cast 50 units down onto path
        // colliders only. On a miss, pathPoints keeps the last point found.
        RaycastHit2D r1 = Physics2D.Raycast(ray1, Vector3.down, 50f, 1 << LayerMask.NameToLayer("OpponentPath"));
        RaycastHit2D r2 = Physics2D.Raycast(ray2, Vector3.down, 50f, 1 << LayerMask.NameToLayer("OpponentPath"));
        // A path collider within 7 units straight ahead, such as a steep rise, resets speed to
        // MinSpeed, after which it ramps up again.
        RaycastHit2D ristopper = Physics2D.Raycast(transform.position, transform.right, 7f, 1 << LayerMask.NameToLayer("OpponentPath"));
        if (r1.collider != null)
        {
            Vector3 c = r1.point;
            c.z = ray1.z;
            pathPoints[0] = c;
        }
        if (r2.collider != null)
        {
            Vector3 c = r2.point;
            c.z = ray2.z;
            pathPoints[1] = c;
        }
        if (ristopper) {
            aispeed = MinSpeed;
        } 
        if (r1.collider != null) {
                // The probe starts 0.05 below the back wheel's edge along the truck's down axis
                // and reaches 0.2 further; any layer counts as ground here.
                Vector3 ray3 = bkcol.transform.position - transform.up * (bkcol.radius+ 0.05f);
                RaycastHit2D bf = Physics2D.Raycast(ray3, -transform.up, 0.2f);
                if (bf.collider != null)
                {
                    aispeed += 0.5f;
                    aispeed = Mathf.Clamp(aispeed, 0, MaxSpeed);
                    rb.velocity = transform.right * aispeed;
                }
        }
        // eulerAngles.z lies in 0..360, so 60 to 100 is steeply nose-up and 270 to 340 is
        // nose-down; each gets a corrective torque of ten times the speed.
        if (transform.eulerAngles.z>60)
        if (transform.eulerAngles.z < 100)
        {
            rb.AddTorque(-rb.velocity.magnitude*10f);
        }
        
        if (transform.eulerAngles.z > 270)
        if (transform.eulerAngles.z < 340)
        {
            rb.AddTorque(rb.velocity.magnitude * 10f);
        }

        if (rb.velocity.x <= 0.01f)
        {
            autocounter++;
            if (autocounter > 50)
            {
                print("Opponent RESSETTED");
                transform.eulerAngles = Vector3.zero;
                // The opponent is righted and lifted 3 units so it can drop back onto the path.
                transform.position += new Vector3(0, 3, 0);
                autocounter = 0;
            }
        }
        else
        {
            autocounter = 0;
        }
      } else if (controlss == CONTROLS.user) { 
        // Only the fuel case shows the UI and sets _paused, so it fires once; a crashed truck
        // returns here every step.
        if (fuel <= 0 || _iscrashed)
        {
          if (fireEff1.gameObject.activeInHierarchy)
            {
                fireEff1.gameObject.SetActive(false);
                fireEff2.gameObject.SetActive(false);
            }
            forwardMul = 0;
            TiltingMul = 0;
            if (fuel <= 0)
            {
                mc.ShowOutofFuelUI();
                _paused = true;
            }
          return;
        }

        Vector3 ray3 = bkcol.transform.position - transform.up * (bkcol.radius+ 0.05f);
        RaycastHit2D bf = Physics2D.Raycast(ray3, -transform.up, 0.2f);
        Vector3 ray4 = frcol.transform.position - transform.up * (frcol.radius+ 0.05f);
        RaycastHit2D ff = Physics2D.Raycast(ray4, -transform.up, 0.2f);
        // A held mouse button or touch takes values from MobileControls; otherwise keyboard axes
        // are used.
        if (Input.GetMouseButton(0))
        {
            if(mc != null)
            {
                forwardMul = mc.GetAcc();
                TiltingMul = mc.GetLean();
            }
        }
        else
        {
            forwardMul = Input.GetAxis("Vertical");
            TiltingMul = Input.GetAxis("Horizontal");
        }

        if(bf.collider != null)
        {
            rb.AddForce(transform.right * forwardMul * Acceleration);
            if (forwardMul > 0)
            {
                // Full throttle burns 0.07 per step, and any input from -0.05 up to 0.05,
                // including zero, adds 0.005, so a grounded idle truck burns 0.005 each step.
                fuel -= forwardMul * 0.07f;
                if (forwardMul <= 0.05f)
                    fuel -= 0.005f;
                mc.SetPlayerFuelGUI(fuel);
            }
            else
            {
                fuel -= forwardMul * -0.07f;
                if (forwardMul > -0.05f)
                    fuel -= 0.005f;
                mc.SetPlayerFuelGUI(fuel);
            }
            // At speed 8 dust emits 160 per second; at speed 5 or below none.
            if (rb.velocity.magnitude > 5)
                DustEff.emissionRate = rb.velocity.magnitude * 20f;
            else
                DustEff.emissionRate = 0;
        }
        else
        {
            // Airborne throttle spins the back wheel's own body instead of pushing the truck.
            bkcol.transform.GetComponent<Rigidbody2D>().AddTorque(-100 * forwardMul);
        }
        
        // Speed 3 gives pitch 0.6, speed 6 caps at 1, and speed 1 gives 0.2, which is zeroed below
        // 0.3.
        pitch = rb.velocity.magnitude * 0.2f;

        if (pitch > 1)
        {
            pitch = 1;
        }
        else if (pitch < 0.3f)
        {
            pitch = 0;
        }
        accelAudio.pitch = pitch;
        // Idle sound stops once pitch is nonzero (speed at least 1.5) and restarts only below
        // speed 1.5 when not muted.
        if (pitch > 0 && idleAudio.isPlaying)
        {
            idleAudio.Stop();
        }
        else if (!idleAudio.isPlaying && !SoundManager.ismutesound)
        {
            if (rb.velocity.magnitude < 1.5f)
                idleAudio.Play();
        }

        if(forwardMul > 0 && isEnableFireEffect)
        {
          fireEff1.gameObject.SetActive(true);
          fireEff2.gameObject.SetActive(true);
            
        }
        else
        {
          fireEff1.gameObject.SetActive(false);
          fireEff2.gameObject.SetActive(false);
        }

        // Lean input turns the body only while at least one wheel is off the ground.
        if (bf.collider == null || ff.collider == null)
        {
            rb.angularVelocity -= TiltingMul * 15f;
        }
        // A 1% velocity damping per step; inputs are cleared so the next step reads them again.
        rb.velocity = rb.velocity * 0.99f;
        TiltingMul = 0;
        forwardMul = 0;

        if (Input.GetKeyDown(KeyCode.Space))
            Flip1();
        else if (Input.GetKeyDown(KeyCode.A))
            Flip2();
      }
        // Casts 3 units along the truck's down axis; hits on this object's own transform do not
        // count as ground.
        RaycastHit2D[] d = Physics2D.RaycastAll(transform.position, -transform.up,3f);
        isGrounded = false;
        foreach (RaycastHit2D rr in d)
        {
            if (rr.transform != transform && rr.collider != null)
                isGrounded = true;
        }
        if (!isGrounded)
            airTime += Time.deltaTime;
        else
            airTime = 0;
        // Fail is called on every step while the condition holds.
        if (airTime > 5 && !GameManager.isPause)
        {
            Debug.Log(" Is in air for long time "+airTime);
            GetComponentInChildren<FailChecker>().Fail();
        }
    }

    /// <summary>
    /// Called when a flip tween completes: resets rotation, restores real wheels and joints, and
    /// counts one stunt.
    /// </summary>
    public void SetToNormal()
    {
        transform.rotation = Quaternion.Euler(Vector3.zero);
        frontWheels.SetActive(true);
        rareWheels.SetActive(true);
        dummyWheels.SetActive(false);
        joint1.enabled = true;
        joint2.enabled = true;
        GameManager.stuntFlips++;
    }
    public void Flip1()
    {  
       
        frontWheels.SetActive(false);
        rareWheels.SetActive(false);
        dummyWheels.SetActive(true);
        joint1.enabled = false;
        joint2.enabled = false;
        // The joints are off so the wheel bodies do not resist the tween; this flip is relative to
        // the current rotation, while Flip2's target is absolute.
        transform.DORotate(new Vector3(0, 360, 0), 0.5f).OnComplete(SetToNormal).SetRelative(true).SetEase(Ease.Linear);
    }
    public void Flip2()
    {
        frontWheels.SetActive(false);
        rareWheels.SetActive(false);
        dummyWheels.SetActive(true);
      
        joint1.enabled = false;
        joint2.enabled = false;
        transform.DORotate(new Vector3(360, 0, 0), 0.5f).OnComplete(SetToNormal).SetEase(Ease.Linear);
    }
}
