// Stand-in for NGUI: UITexture, a widget holding its texture.
public class UITexture : UIWidget
{
	public UnityEngine.Texture mainTexture;
}
