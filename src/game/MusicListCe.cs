/*
 * Music list that builds one row per MusicTracks entry, each with a title, a play toggle and a
 * save button. Turning a toggle on switches the others off, plays its clip on the local
 * AudioSource and pauses the game music. Turning it off stops the clip and resumes the game music.
 * When a started clip ends, Update moves on to the next track, wrapping to the first. The save
 * button copies the track's mp3 from StreamingAssets/Music into AudioSavePath.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace game {
  public class MusicListCe : MonoBehaviour {
    public List<MusicTrackItem> MusicTracks;
    public GameObject MusicTrackPrefab;
    public MessagePanel MessagePanel;

    TextReplaceController _textReplaceController;
    CSoundManager _soundManager;
    AudioSource _audioSource;

    /// <summary>
    /// Maps each row's play toggle to its clip. PlayNextTrack searches this map by clip value.
    /// </summary>
    readonly Dictionary<Toggle, AudioClip> _playTogglesToTrackDict = new Dictionary<Toggle, AudioClip>();

    /// <summary>
    /// Set while a clip should be playing, so Update can tell a clip that finished from one stopped
    /// by a toggle.
    /// </summary>
    bool _isAudioUnpaused;
    string _musicSourceDirectory;
    
    /// <summary>
    /// Copies the mp3 from StreamingAssets/Music only when the target is missing and the source
    /// exists; the "saved" message shows only when the file is there. AudioSavePath is concatenated
    /// directly, so it has to end with a separator.
    /// </summary>
    public void UploadTrack(MusicTrackItem track) {
      Directory.CreateDirectory(GameController.Instance.AudioSavePath);
      var sourcePath = _musicSourceDirectory + track.Filename + ".mp3";
      var targetPath = GameController.Instance.AudioSavePath + Path.GetFileName(sourcePath);
      if (!File.Exists(targetPath) && File.Exists(sourcePath)) {
        File.Copy(sourcePath, targetPath);
      }
      if (File.Exists(targetPath))
        MessagePanel.ShowMessage(GameController.Instance.GetTextReplaceController().GetTextWithParameter<string>("file_saved_to_folder", GameController.Instance.AudioSavePath));
    }
    
    void Awake() {
      _musicSourceDirectory = Application.streamingAssetsPath + "/Music/";
      _textReplaceController = GameController.Instance.GetTextReplaceController();
      _soundManager = GameController.Instance.GetSoundManager();
      _audioSource = GetComponent<AudioSource>();
      GenerateMusicList();
    }

    void GenerateMusicList() {
      MusicTracks.ForEach(delegate (MusicTrackItem track) {
        var go = Instantiate(MusicTrackPrefab, transform);
        go.GetComponentInChildren<Text>().text = string.Format("{0} - {1}", _textReplaceController.GetTextByKey("TitleMain"), _textReplaceController.GetTextByKey(track.TitleKey));
        var playToggle = go.GetComponentInChildren<Toggle>();
        _playTogglesToTrackDict[playToggle] = track.MusicTrack;

        playToggle.onValueChanged.AddListener(delegate(bool isOn) {
          if(isOn){
             OnPlayTogglePressed(playToggle);
          } else {
             OnPauseTogglePressed(playToggle);
          }
        });
        var uploadButton = go.GetComponentInChildren<Button>();
        uploadButton.onClick.AddListener(delegate() {
          UploadTrack(track);
        });
      });
    }

    void OnPlayTogglePressed(Toggle toggle) {
      _playTogglesToTrackDict.Keys.ToList().FindAll(delegate(Toggle t) {
        // Switching these toggles off runs their listeners, which stop the old clip and resume the
        // game music before the new clip is assigned.
        return t != toggle && t.isOn;
      })
        .ForEach(delegate(Toggle t) {
          t.isOn = false;
        });
      _audioSource.clip = _playTogglesToTrackDict[toggle];
      _audioSource.Play();
      _isAudioUnpaused = true;
      _soundManager.PauseMusic();
    }

    void OnPauseTogglePressed(Toggle toggle) {
      AudioClip track = _playTogglesToTrackDict[toggle];
      // A toggle whose clip is not the loaded one only changes its own state.
      if (_audioSource.clip == track) {
        _audioSource.Stop();
        _soundManager.UnPauseMusic();
        _isAudioUnpaused = false;
      }
    }

    void OnDisable() {
      foreach(Toggle t in _playTogglesToTrackDict.Keys) {
        t.isOn = false;
      }
    }

    void OnDestroy() {
      _soundManager.UnPauseMusic();
    }

    void Update() {
      // A clip that ends on its own leaves the flag set, so the next track starts; a stop through
      // a toggle clears the flag first.
      if(!_audioSource.isPlaying && _isAudioUnpaused) {
        PlayNextTrack();
      }
    }

    private void PlayNextTrack(){
      AudioClip currentTrack = _audioSource.clip;

      // Turning the finished track's toggle off clears the flag. Turning the next toggle on
      // restarts playback through OnPlayTogglePressed.
      _playTogglesToTrackDict.FirstOrDefault(x => x.Value == currentTrack).Key.isOn = false;

      // Example: with three tracks, the last one (index 2) gives 3, which wraps to 0.
      int nextTrackIndex = MusicTracks.FindIndex(trackItem => trackItem.MusicTrack == currentTrack) + 1;
      if(nextTrackIndex >= MusicTracks.Count) {
        nextTrackIndex = 0;
      }
      
      AudioClip nextTrack = MusicTracks[nextTrackIndex].MusicTrack;
      _playTogglesToTrackDict.FirstOrDefault(x => x.Value == nextTrack).Key.isOn = true;
    }

  }
}
