/*
 * Turns chosen scene components on and off by their distance from the character, so far-away
 * objects do no per-frame work. On start it scans every GameObject once and collects components of
 * the listed types, plus projectors and two look-at component types. Each listed component gets a
 * one-unit sphere in a Unity CullingGroup, whose band-change callback enables or disables it.
 * Projectors and look-ats are instead checked once by a squared-distance test. Update keeps two
 * statics current for other code: it flushes pending physics transform syncs and publishes the
 * main camera's Euler angles.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class scrCullingManager : MonoBehaviour
{
	/// <summary>
	/// Last rotation read from the camera tagged MainCamera, copied each frame by Update; it stays
	/// zero until such a camera is found.
	/// </summary>
	public static Vector3 CameraEulerAngles = Vector3.zero;
	
	/// <summary>
	/// Public counter that any code can raise; TryUpdateRigidBodyTransforms flushes the physics
	/// transforms and resets it at the start of each Update.
	/// </summary>
	public static int NumberOfRigidBodyTransformsNeedToBeSynced = 0;
	
	/// <summary>
	/// Radius in world units around the character inside which listed components and look-ats stay
	/// enabled; it is read in Start, so later changes do not move the CullingGroup band.
	/// </summary>
	public float cullDistance = 160f;
	public float projectorCullDistance = 40f;

	GameObject character;
	GameObject cam;

	float timer;

	int lookAtIndex = 0;
	int lookAtFullIndex = 0;

	/// <summary>
	/// Matched by exact runtime type in FindAllComponents, so subclasses of these types are not
	/// collected.
	/// </summary>
	List<Type> CullableTypes = new List<Type>();
	List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
	List<Projector> projectors = new List<Projector>();
	List<scrQuadLookAtCameraFlat> lookAts = new List<scrQuadLookAtCameraFlat>();
	List<scrLookAtCameraFull> lookAtFulls = new List<scrLookAtCameraFull>();

	CullingGroup _cullingGroup;
	/// <summary>
	/// Runs parallel to behaviours: sphere i belongs to behaviours[i], which is how
	/// OnCullingStateChanged maps an event index back to its component.
	/// </summary>
	BoundingSphere[] _boundingSpheres;

	void Start()
	{
		CullableTypes.Add(typeof(Squisher));
		CullableTypes.Add(typeof(scrHopOnBump));
		CullableTypes.Add(typeof(KinematicCharacterController.Core.scrBouncer));
		CullableTypes.Add(typeof(scrApple));
		CullableTypes.Add(typeof(scrAppleRing));
		CullableTypes.Add(typeof(scrSpin));
		CullableTypes.Add(typeof(scrBone));
		CullableTypes.Add(typeof(scrShakeOnTouch));
		CullableTypes.Add(typeof(scrWindWobble));
		CullableTypes.Add(typeof(scrLockAngles));
		CullableTypes.Add(typeof(KinematicCharacterController.Core.scrKickable));
		CullableTypes.Add(typeof(KinematicCharacterController.Core.scrTextboxTrigger));
		CullableTypes.Add(typeof(scrWaterBob));
		CullableTypes.Add(typeof(KinematicCharacterController.scrLineTrack));
		CullableTypes.Add(typeof(scrHopOnBump));
		CullableTypes.Add(typeof(scrColorBlock));
		CullableTypes.Add(typeof(scrColorSwitch));

		// Start needs an object with this tag and a live PlayerCamera instance, because the next
		// lines read both without checking.
		character = GameObject.FindGameObjectWithTag("CharacterController");

		_cullingGroup = new CullingGroup();
		_cullingGroup.targetCamera = KinematicCharacterController.Core.PlayerCamera.instance.camera;
		_cullingGroup.SetDistanceReferencePoint(character.transform);
		// Two bands: band 0 is closer than cullDistance to the character, and band 1 is everything
		// beyond it, out to infinity.
		_cullingGroup.SetBoundingDistances(new[] { cullDistance, Mathf.Infinity });

		// Must run before the spheres are built, because the sphere array is sized from
		// behaviours.
		FindAllComponents();

		_boundingSpheres = new BoundingSphere[behaviours.Count];
		for (int i = 0; i < behaviours.Count; i++)
		{
			MonoBehaviour behaviour = behaviours[i];
			// Spheres sit where each object was at start-up and are never moved, so an object that
			// travels is culled by where it began.
			_boundingSpheres[i] = new BoundingSphere(behaviour.transform.position, 1f);
		}

		_cullingGroup.SetBoundingSpheres(_boundingSpheres);
		_cullingGroup.onStateChanged += OnCullingStateChanged;

		// Projectors and look-ats are tested only here, once, against where the character stands
		// at start-up.
		CheckAndCull();
	}

	void OnCullingStateChanged(CullingGroupEvent evt)
	{
		// Band 0 is near and band 1 far, so crossing inward enables the component and crossing
		// outward disables it; a destroyed component compares equal to null under Unity's overload
		// and is skipped.
		if (evt.currentDistance == 0 && evt.previousDistance == 1)
		{
			if (behaviours[evt.index] != null)
				behaviours[evt.index].enabled = true;
		}
		else if (evt.currentDistance == 1 && evt.previousDistance == 0)
		{
			if (behaviours[evt.index] != null)
				behaviours[evt.index].enabled = false;
		}
	}

	void OnDestroy()
	{
		// A CullingGroup holds native memory and must be disposed; setting the field to null makes
		// a second call do nothing.
		_cullingGroup?.Dispose();
		_cullingGroup = null;
	}

	void TryUpdateRigidBodyTransforms()
	{
		// Syncs the physics transforms and resets the shared counter only while automatic
		// transform syncing is off.
		if (!Physics.autoSyncTransforms && NumberOfRigidBodyTransformsNeedToBeSynced > 0)
		{
			Physics.SyncTransforms();
			NumberOfRigidBodyTransformsNeedToBeSynced = 0;
		}
	}

	void Update()
	{
		TryUpdateRigidBodyTransforms();
		
		// The camera is looked up each frame until one is found, so the angles start updating on
		// the frame after that.
		if (cam == null)
		{
			cam = GameObject.FindGameObjectWithTag("MainCamera");
		}
		else
		{
			CameraEulerAngles = cam.transform.eulerAngles;
		}
	}

	void CheckAndCull()
	{
		foreach (Projector proj in projectors)
		{
			if (proj != null)
			{
				if (CheckDistanceToCameraCloseEnough(proj.gameObject, projectorCullDistance))
				{
					proj.enabled = true;
				}
				else
				{
					proj.enabled = false;
				}
			}
		}
		foreach (scrQuadLookAtCameraFlat comp in lookAts)
		{
			// A flat look-at with ForceLookAt set keeps whatever enabled state it already had.
			if (comp != null && comp.ForceLookAt == false)
			{
				if (CheckDistanceToCameraCloseEnough(comp.gameObject, cullDistance))
				{
					comp.enabled = true;
				}
				else
				{
					comp.enabled = false;
				}
			}
		}
		foreach (scrLookAtCameraFull comp in lookAtFulls)
		{
			if (comp != null)
			{
				if (CheckDistanceToCameraCloseEnough(comp.gameObject, cullDistance))
				{
					comp.enabled = true;
				}
				else
				{
					comp.enabled = false;
				}
			}
		}
	}

	public bool CheckDistanceToCameraCloseEnough(GameObject go, float distance)
	{
		Vector3 difference = go.transform.position - character.transform.position;

		// Compares squared lengths to avoid a square root: for distance 40 the limit is 1600, so
		// an object 30 units away on both x and z (900 + 900 = 1800) counts as too far. The
		// reference point is the character, not the camera.
		if (difference.x * difference.x + difference.y * difference.y + difference.z * difference.z >= distance * distance)
		{
			return false;
		}
		return true;
	}

	public void FindAllComponents()
	{
		int counter = 0;
		foreach (GameObject go in FindObjectsOfType<GameObject>())
		{
			foreach (MonoBehaviour comp in go.GetComponents<MonoBehaviour>())
			{
				for (int i = 0; i < CullableTypes.Count; i++)
				{
					if (comp.GetType() == CullableTypes[i])
					{
						// Components that are already disabled, or that sit on objects tagged
						// CharacterController or DontCull, are left out.
						if (comp.enabled && go.tag != "CharacterController" && go.tag != "DontCull")
						{
							// A scrSpin with NeverCull set is left out as well.
							if (comp.GetType() == typeof(scrSpin) && ((scrSpin)comp).NeverCull == true)
							{
								// Do not proceed!
							}
							else
							{
								behaviours.Add(comp);
								counter++;
							}
						}
					}
				}

			}

			// GetComponent returns only the first component of a type, so an object with two
			// projectors adds just one.
			if (go.GetComponent<Projector>() != null)
			{
				if (go.GetComponent<Projector>().enabled && go.gameObject.tag != "CharacterController" && go.gameObject.tag != "DontCull")
				{
					projectors.Add(go.GetComponent<Projector>());
					counter++;
				}
			}

			if (go.GetComponent<scrQuadLookAtCameraFlat>() != null)
			{
				if (go.GetComponent<scrQuadLookAtCameraFlat>().enabled && go.gameObject.tag != "CharacterController" && go.gameObject.tag != "DontCull")
				{
					lookAts.Add(go.GetComponent<scrQuadLookAtCameraFlat>());
					counter++;
				}
			}

			if (go.GetComponent<scrLookAtCameraFull>() != null)
			{
				if (go.GetComponent<scrLookAtCameraFull>().enabled && go.gameObject.tag != "CharacterController" && go.gameObject.tag != "DontCull")
				{
					lookAtFulls.Add(go.GetComponent<scrLookAtCameraFull>());
					counter++;
				}
			}
		}

		Debug.Log("Found " + counter + " cullable components.");
	}

	/// <summary>
	/// Calls Look on one flat and one full look-at per call and walks each list round-robin,
	/// wrapping to zero past the end; when lookAts is empty it returns before touching lookAtFulls.
	/// </summary>
	void CycleLookAts()
	{
		if (lookAts.Count == 0)
			return;
		if (lookAts[lookAtIndex] != null)
			lookAts[lookAtIndex].Look();
		lookAtIndex++;
		if (lookAtIndex > lookAts.Count - 1)
			lookAtIndex = 0;
		if (lookAtFulls.Count == 0)
			return;
		if (lookAtFulls[lookAtFullIndex] != null)
			lookAtFulls[lookAtFullIndex].Look();
		lookAtFullIndex++;
		if (lookAtFullIndex > lookAtFulls.Count - 1)
			lookAtFullIndex = 0;
	}
}
