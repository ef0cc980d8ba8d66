/*
 * Shows notifications in a popup panel and treats the end of notificationQueue as the current
 * entry, so the newest notification added is shown first and NextNotification falls back to the
 * one before it. Removed entries are overwritten with the skip placeholder rather than deleted,
 * and popping passes over any entry whose skip flag is set. Each frame, Update runs the slide,
 * fade and letter-by-letter reveal. For a timed entry it also counts down that entry's duration
 * outside the level introduction, then advances.
 */
using System;
using System.Collections.Generic;
using KinematicCharacterController.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class scrNotificationDisplayer : MonoBehaviour
{
	[Header("UI elements")]
	public Image avatar;
	public TextMeshProUGUI textMesh;
	public AudioSource audioSource;
	public CanvasGroup group;
	public float letterDuration = 0.0001f;
	[Header("Animation")]
	public AnimationCurve popupAnimationCurve;
	/// <summary>
	/// The panel starts 128 units below homePos and rises to homePos as the animation progress goes
	/// from 0 to 1.
	/// </summary>
	private Vector3 animateOffset = new Vector3(0f, -128f, 0f);
	private float popupTimer;
	private float letterTimer;
	private Vector3 homePos;
	[Header("Notifications")]
	public List<Notification> notificationQueue = new List<Notification>();
	public Notification skip;
	private float notificationTimer;
	/// <summary>
	/// Makes the first HandlePopupAnimation call set popupTimer to 1, so the slide-in counts as
	/// finished on that first frame.
	/// </summary>
	private bool startOfLevel = true;
	public static scrNotificationDisplayer instance;

	private void Start()
	{
		// Hidden by zero scale until HandlePopupAnimation first sets the scale to 1.
		base.transform.localScale = new Vector3(0f, 0f, 0f);
		this.homePos = base.transform.position;
		instance = this;
		this.startOfLevel = true;
	}

	private void Update()
	{
		// Registers this object as the shared instance again if the static has been cleared since
		// Start.
		if (instance == null)
		{
			instance = this;
		}
		HandlePopupAnimation();
		// Only the top entry's timed flag matters; an untimed entry stays until it is removed or
		// NextNotification is called.
		if (notificationQueue.Count > 0 && !scrLevelIntroduction.isOn && notificationQueue[notificationQueue.Count - 1].timed)
		{
			notificationTimer -= Time.deltaTime;
			if (notificationTimer <= 0f)
			{
				NextNotification();
			}
		}
	}

	public void AddNotification(Notification notification)
	{
		notificationQueue.Add(notification);
		// The entry's sound plays here only when it has no voice; voiced entries play voice clips
		// during the letter reveal instead.
		audioSource.clip = notificationQueue[notificationQueue.Count - 1].sound;
		audioSource.pitch = 1f;
		if (notificationQueue[notificationQueue.Count - 1].voice == null)
		{
			audioSource.Play();
		}
		AnimatePopup();
	}

	public void RemoveNotification(Notification notification)
	{
		if (notificationQueue.Count > 0)
		{
			bool wasCurrent = false;
			// Checked before the replacement below, because afterwards the top entry would be the
			// skip placeholder.
			if (notificationQueue[notificationQueue.Count - 1] == notification)
			{
				wasCurrent = true;
			}
			// Every matching entry is swapped for skip in place, so the other entries keep their
			// positions.
			for (int i = 0; i < notificationQueue.Count; i++)
			{
				if (notificationQueue[i] == notification)
				{
					notificationQueue[i] = skip;
				}
			}
			if (wasCurrent)
			{
				NextNotification();
			}
		}
	}

	public void RemoveCoinNotification(string flag)
	{
		if (notificationQueue.Count > 0)
		{
			bool wasCurrent = false;
			// Works like RemoveNotification but matches on coinFlag, so every entry for that coin
			// is dropped at once.
			if (notificationQueue[notificationQueue.Count - 1].coinFlag == flag)
			{
				wasCurrent = true;
			}
			for (int i = 0; i < notificationQueue.Count; i++)
			{
				if (notificationQueue[i].coinFlag == flag)
				{
					notificationQueue[i] = skip;
				}
			}
			if (wasCurrent)
			{
				NextNotification();
			}
		}
	}

	public void NextNotification()
	{
		Debug.Log("notificationQueue.Count = " + notificationQueue.Count);
		if (notificationQueue.Count > 0)
		{
			// Pops the current entry, then keeps popping while the new top has skip set. E.g. [A,
			// S, C] with S skipped: C is removed, S is removed, and A is shown.
			notificationQueue.RemoveAt(notificationQueue.Count - 1);
			if (notificationQueue.Count > 0 && notificationQueue[notificationQueue.Count - 1].skip)
			{
				NextNotification();
			}
			else
			{
				AnimatePopup();
			}
		}
	}

	public void AnimatePopup()
	{
		// Restarting popupTimer replays the slide-in; with an empty queue only the timer resets,
		// so HandlePopupAnimation slides the panel out.
		this.popupTimer = 0f;
		if (notificationQueue.Count > 0)
		{
			if (notificationQueue[notificationQueue.Count - 1] != null)
			{
				textMesh.text = LocalizationManager.instance.GetLocalizedValue(notificationQueue[notificationQueue.Count - 1].key);
				avatar.sprite = notificationQueue[notificationQueue.Count - 1].avatar;
				audioSource.clip = notificationQueue[notificationQueue.Count - 1].sound;
				audioSource.pitch = 1f;
				notificationTimer = notificationQueue[notificationQueue.Count - 1].duration;
				group.alpha = 0f;
				// The reveal in HandlePopupAnimation counts visible characters back up from zero.
				textMesh.maxVisibleCharacters = 0;
			}
			else
			{
				Debug.Log("No notification found.");
			}
		}
	}

	private void HandlePopupAnimation()
	{
		if (startOfLevel)
		{
			popupTimer = 1f;
			startOfLevel = false;
		}
		// During the level introduction the panel is held at its lowered, fully transparent
		// position, because t stays 0.
		if (scrLevelIntroduction.isOn)
		{
			float t = 0f;
			base.transform.localScale = new Vector3(1f, 1f, 1f);
			base.transform.position = homePos + animateOffset - animateOffset * t;
			group.alpha = t;
		}
		else
		{
			// Nothing to animate once the slide has finished and every character is visible.
			if (!(popupTimer < 1f) && !(textMesh.maxVisibleCharacters < textMesh.text.Length))
			{
				return;
			}
			if (notificationQueue.Count > 0)
			{
				popupTimer += Time.deltaTime * 2f;
				float progress = popupAnimationCurve.Evaluate(popupTimer);
				// Forces full position and opacity once the timer reaches 1, whatever the curve
				// returns there.
				if (popupTimer >= 1f)
				{
					progress = 1f;
				}
				base.transform.localScale = new Vector3(1f, 1f, 1f);
				base.transform.position = homePos + animateOffset - animateOffset * progress;
				group.alpha = progress;
				// A character is revealed each time letterTimer reaches 0.3, at most one per
				// frame; with the default 0.0001, a 0.016 s frame adds 160, so the reveal runs at
				// one character per frame.
				letterTimer += Time.deltaTime / letterDuration;
				if (letterTimer >= 0.3f)
				{
					textMesh.maxVisibleCharacters++;
					letterTimer = 0f;
				}
				// While the text is still revealing, a random voice clip plays with its pitch
				// varied by up to ±pitchRandomness each time the previous clip ends.
				if (textMesh.maxVisibleCharacters < textMesh.text.Length && !audioSource.isPlaying && notificationQueue[notificationQueue.Count - 1].voice != null)
				{
					audioSource.clip = notificationQueue[notificationQueue.Count - 1].voice.clips[UnityEngine.Random.Range(0, notificationQueue[notificationQueue.Count - 1].voice.clips.Count)];
					audioSource.pitch = notificationQueue[notificationQueue.Count - 1].voice.pitch + UnityEngine.Random.Range(0f - notificationQueue[notificationQueue.Count - 1].voice.pitchRandomness, notificationQueue[notificationQueue.Count - 1].voice.pitchRandomness);
					audioSource.Play();
				}
			}
			else
			{
				// With nothing queued, the panel slides back down and fades out as the timer runs
				// on.
				popupTimer += Time.deltaTime * 2f;
				float fade = 1f - popupAnimationCurve.Evaluate(popupTimer);
				base.transform.localScale = new Vector3(1f, 1f, 1f);
				base.transform.position = homePos + animateOffset - animateOffset * fade;
				group.alpha = fade;
			}
		}
	}
}
