/*
 * Keeps one list of AudioSource components, each on its own persistent GameObject, and finds them
 * by AudioClip to play, stop, fade, change volume or remove them. Load methods add entries only
 * while the matching sounds or music switch is on, and the play and volume-query methods check the
 * same switches. Stop, remove and fade work regardless of the switches. Lookups stop at the first
 * source whose clip matches, so a clip loaded twice leaves its second entry unreachable by clip.
 * Fades are coroutines that step the volume each frame with Mathf.Lerp.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
	
public class SoundManager:MonoBehaviour
{
	//class which reproduces sounds and music, controls volumes, destroy, pitches...
	public bool soundsActive;
	public bool musicActive;
	
	/// <summary>
	/// Holds sounds and music alike. An entry's index is its position here, so RemoveAt shifts
	/// every later index down by one; this matters to the ID-based helpers and to fades that
	/// captured an index.
	/// </summary>
	List <AudioSource> listAudioFiles = new List <AudioSource>();
	/// <summary>
	/// Read and written only through GetVolume and Volume; playback uses each source's own volume
	/// instead.
	/// </summary>
	private float volume = 1f;
	
	//!!!!!!!!!!!!!!!!!!!!!!IMPORTANT!!!!!!!!!!!!!!!!!!!!!!!!!!!!!
	//SOUND AND MUSIC VOLUMES MUST BE BETWEEN 0 AND 1 (EXCEPT FOR ASOUND.VOLUME, WHICH IS 1) TO REDUCE AUDIBLE GROAN ON ANDROID
	//!!!!!!!!!!!!!!!!!!!!!!IMPORTANT!!!!!!!!!!!!!!!!!!!!!!!!!!!!!
	
	public static SoundManager instance = null;
	
	void Awake()
    {
		soundsActive = false;	//initialize the sound activity to false
		musicActive = false;	//initialize the music activity to false
		
		// The last Awake wins, and OnDestroy clears the reference, so callers see null outside the
		// manager's lifetime.
		instance = this;
    }	
	
	void OnDisable()	//when the sound manager disables
	{
		// Only the references are dropped. The GameObjects were marked DontDestroyOnLoad and stay
		// in the scene.
		listAudioFiles.Clear();	//we erase every audio clip in the list
	}	
	
	void OnDestroy()
	{
		instance = null;
	}
	
	/// <summary>
    /// Prepare a sound: add it in the active sounds list
    /// </summary>
	public void LoadSound(AudioClip clip, float volume, bool repeat = false)
	{
		// Does nothing while sounds are off, so a clip offered then is never found by later play
		// calls, even after sounds are switched on.
		if(soundsActive)
		{
	 		AudioSource audio = new AudioSource();
			// Each source gets its own GameObject named after the clip and kept across scene
			// loads. It persists until it is removed with destruction requested.
			GameObject go = new GameObject(string.Format("Audio2D_{0}", clip.name));
			go.transform.position = Vector3.zero;
			audio = (AudioSource)go.AddComponent(typeof(AudioSource));
			audio.playOnAwake = false;
			audio.volume = volume;
			audio.pitch = 1.0f;
			audio.clip = clip;
			audio.loop = repeat;
			audio.Stop();
			DontDestroyOnLoad(go);
			listAudioFiles.Add(audio);
		}
	}
	
	/// <summary>
    /// Prepare a sound: add it in the active music list
    /// </summary>
	public void LoadMusic(AudioClip clip, float volume, bool repeat)
	{
		// Same steps as LoadSound but gated by musicActive; the entry goes into the same shared
		// list.
		if(musicActive)
		{
	 		AudioSource audio = new AudioSource();
			GameObject go = new GameObject(string.Format("Audio2D_{0}", clip.name));
			go.transform.position = Vector3.zero;
			audio = (AudioSource)go.AddComponent(typeof(AudioSource));
			audio.playOnAwake = false;
			audio.volume = volume;
			audio.pitch = 1.0f;
			audio.clip = clip;
			audio.loop = repeat;
			audio.Stop();
			DontDestroyOnLoad(go);
			listAudioFiles.Add(audio);
		}
	}
	
	public float GetVolume()
	{
		return volume;
	}
	
	public void Volume(float _value)
	{
		
		volume = _value;
	}
	
	/// <summary>
	/// Starts a FadeSound on the first matching clip only, and checks no switch. For example, going
	/// from volume 1 to 0.5 with delayTime 2 moves the volume about 0.25 per second.
	/// </summary>
	public void ChangeVolume(float _newSoundVolume, float delayTime, AudioClip _audio)
	{
		int listSize = listAudioFiles.Count;
		
		for(int i = 0; i < listSize; i++)
		{
			AudioSource audioSource = listAudioFiles[i];
			
			if(audioSource.clip.Equals(_audio))
			{
				StartCoroutine(FadeSound(i, _newSoundVolume, delayTime));
				break;
			}
			
		}
	}
	
	public float GetSoundVolume(AudioClip _audio)
	{
		// Returns 0 both when sounds are off and when the clip is not loaded, so 0 cannot tell
		// these apart from a silent source.
		if(soundsActive)
		{
			int listSize = listAudioFiles.Count;
			
			for(int i = 0; i < listSize; i++)
			{
				AudioSource audioSource = listAudioFiles[i];
				
				if(audioSource.clip.Equals(_audio))
				{
					return audioSource.volume;
				}
				
			}
			return 0f;
		}
		else
		{
			return 0f;
		}
	}
	
	public float GetMusicVolume(AudioClip _audio)
	{
		if(musicActive)
		{
			int listSize = listAudioFiles.Count;
			
			for(int i = 0; i < listSize; i++)
			{
				AudioSource audioSource = listAudioFiles[i];
				
				if(audioSource.clip.Equals(_audio))
				{
					return audioSource.volume;
				}
				
			}
			return 0f;
		}
		else
		{
			return 0f;
		}
	}
	
	public bool IsAudioPlaying(AudioClip _audio)
	{
		// Either switch being on enables the search. A false result covers three cases: the clip
		// is not loaded, both switches are off, or the source is not playing.
		if((musicActive)||(soundsActive))
		{
			int listSize = listAudioFiles.Count;
			
			for(int i = 0; i < listSize; i++)
			{
				AudioSource audioSource = listAudioFiles[i];
				
				if(audioSource.clip.Equals(_audio))
				{
					return audioSource.isPlaying;
				}
				
			}
			return false;
		}
		else
		{
			return false;
		}
	}
	
	public bool AudioFileExists(AudioClip _audio)
	{
		int listSize = listAudioFiles.Count;
		
		for(int i = 0; i < listSize; i++)
		{
			AudioSource audioSource = listAudioFiles[i];
			
			if(audioSource.clip.Equals(_audio))
			{
				return true;
			}
			
		}
		return false;
	}
	
	public AudioClip ReturnSound(string nameSound)
	{
		return(null);
	}
	
	public AudioClip ReturnSoundAtPosition(int idPosition)
	{
		// Bounds-checked: any index below 0, or at or past Count, gives null instead of throwing.
		if((idPosition >= 0)&&(idPosition < listAudioFiles.Count))
		{
			return(listAudioFiles[idPosition].clip);
		}
		else
		{
			return(null);
		}
	}
	
	public void PlaySound(AudioClip _audio)
	{
		if(soundsActive)
		{
			int listSize = listAudioFiles.Count;
			
			for(int i = 0; i < listSize; i++)
			{
				AudioSource audioSource = listAudioFiles[i];
				
				if(audioSource.clip.Equals(_audio))
				{
					audioSource.Play();
					break;
				}
				
			}
		}
	}
	
	/// <summary>
	/// The volume is set before playing and stays on the source for later plays.
	/// </summary>
	public void PlaySound(AudioClip _audio, float _volume)
	{
		if(soundsActive)
		{
			int listSize = listAudioFiles.Count;
			
			for(int i = 0; i < listSize; i++)
			{
				AudioSource audioSource = listAudioFiles[i];
				
				if(audioSource.clip.Equals(_audio))
				{
					audioSource.volume = _volume;
					audioSource.Play();
					break;
				}
				
			}
		}
	}
	
	public void PlayMusic(AudioClip _audio)
	{
		if(musicActive)
		{
			int listSize = listAudioFiles.Count;
			
			for(int i = 0; i < listSize; i++)
			{
				AudioSource audioSource = listAudioFiles[i];
				
				if(audioSource.clip.Equals(_audio))
				{
					audioSource.Play();
					break;
				}
				
			}
		}
	}
	
	public void PlayMusic(AudioClip _audio, float _volume)
	{
		if(musicActive)
		{
			int listSize = listAudioFiles.Count;
			
			for(int i = 0; i < listSize; i++)
			{
				AudioSource audioSource = listAudioFiles[i];
				
				if(audioSource.clip.Equals(_audio))
				{
					audioSource.volume = _volume;
					audioSource.Play();
					break;
				}
				
			}
		}
	}
    
    public void StopSound(AudioClip _audio)
    {
		int listSize = listAudioFiles.Count;
		
		for(int i = 0; i < listSize; i++)
		{
			AudioSource audioSource = listAudioFiles[i];
			
			if(audioSource.clip.Equals(_audio))
			{
				audioSource.Stop();
				break;
			}
			
		}
    }
	
	/// <summary>
	/// Has no bounds check, so callers must pass a valid index.
	/// </summary>
	private void StopSoundByID(int id)
    {
		AudioSource audioSource = listAudioFiles[id];
		audioSource.Stop();
    }
	
	/// <summary>
	/// Removes only the first matching entry. With destroyGO false, the GameObject survives outside
	/// the list with its clip set to null.
	/// </summary>
	public void StopAndDestroySound(AudioClip clip, bool destroyGO)
	{
		int listSize = listAudioFiles.Count;
		
		for(int i = 0; i < listSize; i++)
		{
			AudioSource audioSource = listAudioFiles[i];
			
			if(audioSource.clip.Equals(clip))
			{
				audioSource.Stop();
				if(destroyGO)
					Destroy(audioSource.gameObject);
				audioSource.clip = null;
				listAudioFiles.RemoveAt(i);
				break;
			}
		}
	}
	
	private void StopAndDestroySoundByID(int idAudio, bool destroyGO)
	{
		AudioSource audioSource = listAudioFiles[idAudio];
		audioSource.Stop();
		if(destroyGO)
			Destroy(audioSource.gameObject);
		audioSource.clip = null;
		listAudioFiles.RemoveAt(idAudio);
	}
	
	public void StopAllMusicAndDestroy()
    {
		// Counts down from the last index so that removing the current entry does not shift the
		// entries still to be visited. Playing sources fade out over one second and are removed
		// when the fade ends; idle sources are removed at once.
		for(int i = listAudioFiles.Count - 1; i > -1; i--)
		{
			AudioSource audioSource = listAudioFiles[i];
			if(audioSource.isPlaying)
				StartCoroutine(FadeAudio(1f, audioSource.clip, audioSource.volume, true, Fade.Out));
			else
				StopAndDestroySound(audioSource.clip, true);
		}
		
    }
    
    public void StopAllSounds()
    {
		int listSize = listAudioFiles.Count;
		
		for(int i = 0; i < listSize; i++)
		{
			StopSoundByID(i);
		}
    }
    
    /// <summary>
    /// Null entries are skipped during the search, the GameObject is always destroyed, and the list
    /// entry is removed only after the loop ends.
    /// </summary>
    public void RemoveSound(AudioClip _audioSound)
    {
		if(_audioSound != null)
		{
			int idDestroyObject = -1;
			
			int listSize = listAudioFiles.Count;
			
			for(int i = 0; i < listSize; i++)
			{
				AudioSource audioSource = listAudioFiles[i];
				
				if(audioSource != null)
				{
					if(audioSource.clip.Equals(_audioSound))
					{
						audioSource.Stop();
						Destroy(audioSource.gameObject);
						audioSource.clip = null;
						idDestroyObject = i;
						break;
					}
				}
				
			}
			
			if(idDestroyObject != -1)
				listAudioFiles.RemoveAt(idDestroyObject);
			
		}
    }
	
	public void ChangeMusicVolume(AudioClip _audioSound, float newVolume)
    {
		if(musicActive)
		{
			int listSize = listAudioFiles.Count;
			
			for(int i = 0; i < listSize; i++)
			{
				AudioSource audioSource = listAudioFiles[i];
				
				if(audioSource.clip.Equals(_audioSound))
				{
					audioSource.volume = newVolume;
					break;
				}
				
			}
		}
    }
    
	public void ChangeSoundVolume(AudioClip _audioSound, float newVolume)
    {
		if(soundsActive)
		{
			int listSize = listAudioFiles.Count;
			
			for(int i = 0; i < listSize; i++)
			{
				AudioSource audioSource = listAudioFiles[i];
				
				if(audioSource.clip.Equals(_audioSound))
				{
					audioSource.volume = newVolume;
					break;
				}
				
			}
		}
    }
    
	/// <summary>
	/// Finds the first source with the clip, then interpolates over about timer seconds, from 0 to
	/// _volume for a fade in or from _volume to 0 for a fade out. With step = 1/timer, timer 2 at
	/// 60 frames per second adds about 0.0083 per frame, so i reaches 1 after about 120 frames.
	/// </summary>
	public IEnumerator FadeAudio(float timer, AudioClip _audio, float _volume, bool destroySound, Fade fadetype)
	{
		AudioSource audio = null;
		int idSound = -1;
		
		int listSize = listAudioFiles.Count;
			
		for(int i = 0; i < listSize; i++)
		{
			audio = listAudioFiles[i];
			
			if(audio.clip.Equals(_audio))
			{
				idSound = i;
				break;
			}
		}
		
		if(audio != null && idSound != -1)
		{
			float start = fadetype == Fade.In ? 0.0f : _volume; // Dependant of the Fade type
			float end = fadetype == Fade.In ? _volume : 0.0f;
			
			float i = 0.0f;
			float step = 1.0f / timer;
			
			while(i < 1.0f)
			{
				i += step*Time.deltaTime;
				audio.volume = Mathf.Lerp(start, end, i);  // Interpolation
				
				// Yielding waits one frame, so the fade advances with Time.deltaTime instead of
				// finishing in a single call.
				yield return 0;
			}
			
			// Only a finished fade-out acts on the source: it is removed by clip when destroySound
			// is set, or stopped by its captured index otherwise.
			if(fadetype == Fade.Out)
			{
				if(destroySound)
					StopAndDestroySound(audio.clip, destroySound);
				else
					StopSoundByID(idSound);
			}
		}
		else
		{
			yield return null;
		}
	}
	
	/// <summary>
	/// Same as FadeAudio but addresses the source by index. A removal elsewhere during the fade
	/// changes which entry idAudio names when the fade ends.
	/// </summary>
	private IEnumerator FadeAudioByID(float timer, int idAudio, float _volume, bool destroySound, Fade fadetype)
	{
		AudioSource audio = listAudioFiles[idAudio];
		
		if(audio != null)
		{
			float start = fadetype == Fade.In ? 0.0f : _volume; // Dependant of the Fade type
			float end = fadetype == Fade.In ? _volume : 0.0f;
			
			float i = 0.0f;
			float step = 1.0f / timer;
			
			while(i < 1.0f)
			{
				i += step*Time.deltaTime;
				audio.volume = Mathf.Lerp(start, end, i);  // Interpolation
				
				yield return 0;
			}
			
			if(fadetype == Fade.Out)
			{
				if(destroySound)
					StopAndDestroySoundByID(idAudio, destroySound);
				else
					StopSoundByID(idAudio);
			}
		}
		else
		{
			yield return null;
		}
	}
	
	/// <summary>
	/// Fades from the source's current volume to _volume and never stops it. A _delayTime of 0
	/// makes step infinite, so the first frame with a nonzero deltaTime completes the fade.
	/// </summary>
	private IEnumerator FadeSound(int idAudio, float _volume, float _delayTime)
	{
		AudioSource audio = listAudioFiles[idAudio];
		
		float start = audio.volume;
		
		float i = 0.0f;
		float step = 1.0f / _delayTime;
		
		while(i < 1.0f)
		{
			i += step*Time.deltaTime;
			audio.volume = Mathf.Lerp(start, _volume, i);  // Interpolation
			
			yield return 0;
		}
	}
}
