// Stand-in for Camera Filter Pack image effects: camera components that hold their settings; draw nothing.
using UnityEngine;

public class CameraFilterPack_Colors_Brightness : MonoBehaviour
{
	public float _Brightness = 1f;
}

public class CameraFilterPack_NewGlitch4 : MonoBehaviour
{
	public float _Fade = 1f;
}

public class CameraFilterPack_Blur_Tilt_Shift_Hole : MonoBehaviour
{
	public float Size = 1f;
}

public class CameraFilterPack_FX_Glitch1 : MonoBehaviour { }

public class CameraFilterPack_Colors_Adjust_ColorRGB : MonoBehaviour { }
