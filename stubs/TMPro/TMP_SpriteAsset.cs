// Stand-in for TextMeshPro's TMP_SpriteAsset: the table of sprites that texts can show.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TMPro
{
	[Serializable]
	public class TMP_SpriteCharacter { }

	public class TMP_SpriteAsset : ScriptableObject
	{
		[SerializeField] List<TMP_SpriteCharacter> m_SpriteCharacterTable = new List<TMP_SpriteCharacter>();

		public List<TMP_SpriteCharacter> spriteCharacterTable => m_SpriteCharacterTable;
	}
}
