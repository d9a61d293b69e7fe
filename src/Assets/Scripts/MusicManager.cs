/*
 * Plays a shuffled playlist on one AudioSource, where each track is an optional intro clip
 * followed by its loop clip. Start shuffles indices into Loop, finds where mFirstSongToPlay
 * landed, and starts that track's intro. Update polls isPlaying each frame: once the intro stops
 * it switches to the loop clip, and once the loop stops it advances to the next shuffled entry.
 * NextSong and PrevSong jump through the same order and restart at the intro. HUDSong and GetName
 * show the name for the current entry. Intro is indexed with the same playlist values as Loop, so
 * it needs at least as many entries.
 */
using UnityEngine;

public class MusicManager : MonoBehaviour {
	
	public AudioClip[] Intro;
	public AudioClip[] Loop;
	public string[] SongName;
	public SpriteText HUDSong;
	public int mFirstSongToPlay;
	private int[] mMusicPlaylist;
	private int mCurrentPlaying;
	
	private AudioSource mSourcePlayer;
	private bool mbPlayIntro = true;
	
	public void NextSong()
	{
		// The prefix increment happens before the modulo, so with 4 songs position 3 wraps to 0.
		mCurrentPlaying = ++mCurrentPlaying % Loop.Length;
		// Setting this flag makes Update swap to this track's Loop clip once the intro stops.
		mbPlayIntro = true;
		mSourcePlayer.Stop();
		// With no intro the source stays stopped, so the next Update goes straight to the loop
		// clip.
		if (Intro[mMusicPlaylist[mCurrentPlaying]] != null)
		{
			mSourcePlayer.clip = Intro[mMusicPlaylist[mCurrentPlaying]];
			mSourcePlayer.Play();
		}
		if (HUDSong != null && mMusicPlaylist[mCurrentPlaying] < SongName.Length  )
		{
			HUDSong.Text = SongName[mMusicPlaylist[mCurrentPlaying]];
		}
	}
	
	public void PrevSong()
	{
		// Stepping back from position 0 wraps to the last entry.
		mCurrentPlaying = (mCurrentPlaying != 0) ? --mCurrentPlaying : (Loop.Length-1);
		mbPlayIntro = true;
		mSourcePlayer.Stop();
		if (Intro[mMusicPlaylist[mCurrentPlaying]] != null)
		{
			mSourcePlayer.clip = Intro[mMusicPlaylist[mCurrentPlaying]];
			mSourcePlayer.Play();
		}
		if (HUDSong != null && mMusicPlaylist[mCurrentPlaying] < SongName.Length  )
		{
			HUDSong.Text = SongName[mMusicPlaylist[mCurrentPlaying]];
		}
	}
	
	public string GetName()
	{
		// Returns an empty string when the track has no entry in SongName.
		return (mMusicPlaylist[mCurrentPlaying] < SongName.Length) ? SongName[mMusicPlaylist[mCurrentPlaying]] : "";
	}
	
	void Start () {
	
		// create playlist
		mMusicPlaylist = new int[Loop.Length];
		
		for (int i = 0; i < mMusicPlaylist.Length; ++i)
		{
			mMusicPlaylist[i] = i;
		}
		
		// shuffle
		for (int i = 0; i < mMusicPlaylist.Length; ++i)
		{
			// Range with int arguments excludes the maximum, so the swap target is between i and
			// the last index. This makes it a Fisher-Yates shuffle.
			int rand = UnityEngine.Random.Range(i,mMusicPlaylist.Length);
			int temp = mMusicPlaylist[i];
			mMusicPlaylist[i] = mMusicPlaylist[rand];
			mMusicPlaylist[rand] = temp;
		}
				
		mSourcePlayer = GetComponent<AudioSource>();
		
		for (int i = 0; i < mMusicPlaylist.Length; ++i)
		{
			// If no entry matches, mCurrentPlaying keeps its default of 0, which is the first
			// shuffled track.
			if (mMusicPlaylist[i] == mFirstSongToPlay)
			{
				mCurrentPlaying = i;
				break;
			}
		}
		
		if (Intro[mMusicPlaylist[mCurrentPlaying]]!=null)
		{
			mSourcePlayer.clip = Intro[mMusicPlaylist[mCurrentPlaying]];
			mSourcePlayer.Play();
		}
		
		if (HUDSong != null && mMusicPlaylist[mCurrentPlaying] < SongName.Length  )
		{
			HUDSong.Text = SongName[mMusicPlaylist[mCurrentPlaying]];
		}
	}
	
	void Update ()
	{
		// if need to change intro to loop
		if (mbPlayIntro)
		{
			if (mSourcePlayer.isPlaying == false)
			{
				// change to loop
				mbPlayIntro = false;
				// A null loop clip leaves the source stopped, so the next frame moves on to the
				// following song.
				if (Loop[mMusicPlaylist[mCurrentPlaying]]!=null)
				{
					mSourcePlayer.clip = Loop[mMusicPlaylist[mCurrentPlaying]];
					mSourcePlayer.Play();
				}
			}
		}
		else
		{
			// check if looping
			if (mSourcePlayer.isPlaying == false)
			{
				// Auto-advance mirrors NextSong, but no Stop call is needed because playback has
				// already ended.
				mCurrentPlaying = ++mCurrentPlaying % Loop.Length;
				if (HUDSong != null && mMusicPlaylist[mCurrentPlaying] < SongName.Length  )
				{
					HUDSong.Text = SongName[mMusicPlaylist[mCurrentPlaying]];
				}
				
				mbPlayIntro = true;
				if (Intro[mMusicPlaylist[mCurrentPlaying]]!=null)
				{
					mSourcePlayer.clip = Intro[mMusicPlaylist[mCurrentPlaying]];
					mSourcePlayer.Play();
				}
			}
		}
	}
}
