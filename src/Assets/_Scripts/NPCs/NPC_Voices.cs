/*
 * Holds editor-assigned lists of audio clips grouped by NPC situation, such as ambient chatter,
 * chase start and end, fear, pain and interrogation outcomes, and can be created as an asset.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu]
public class NPC_Voices : ScriptableObject
{
	public List<AudioClip> randomAmbientVoices;
	public List<AudioClip> startledVoices;
	public List<AudioClip> beginChaseVoices;
	public List<AudioClip> checkOutRandomVoices;
	public List<AudioClip> endChaseVoices;
	public List<AudioClip> takeOutPlayerVoices;
	public List<AudioClip> scaredVoices;
	public List<AudioClip> hurtVoices;

	public List<AudioClip> interrogationSuccessVoices;
	public List<AudioClip> interrogationFailVoices;
}
