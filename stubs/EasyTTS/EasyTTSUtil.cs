// Stand-in for the text-to-speech plug-in EasyTTSUtil: nothing is spoken; it logs the language
// and each sentence.
using UnityEngine;

public class EasyTTSUtil
{
	public static void Initialize(string language, string gameObjectName) { Debug.Log("TTS language " + language); }
	public static void SpeechAdd(string sentence) { Debug.Log("TTS says: " + sentence); }
}
