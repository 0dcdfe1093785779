using UnityEngine;
using SimpleJSON;

public class SystemUtils
{
	static SystemUtils s_instance;
    float m_screenDiagonalSize = -1f;

	public static SystemUtils Instance
	{
		get
		{
			if(s_instance==null)
			{
				s_instance = new SystemUtils();
				s_instance.Initialize();
			}
			return s_instance;
		}
	}

    public float ScreenDiagonalSize { get { return m_screenDiagonalSize; } }

    // "Private" stuff
    static float s_defaultDpi = 160f;

    public static float DefaultDpi
    {
        set
        {
            s_defaultDpi = value;
        }
    }

    public void Initialize()
    {
        float dpi = (Screen.dpi == 0f) ? s_defaultDpi : Screen.dpi;

		// Calcul de la taille de l'écran pour les devices qui n'ont pas le bon DPI
		// exemple : Archos GamePad n'a pas de DPI, donc on met la valeur par défaut
		// qui vaut 160 (valeur générique assez souvent utilisée)
        float oldDs = m_screenDiagonalSize;
	    m_screenDiagonalSize = Mathf.Sqrt(Mathf.Pow((float)Screen.width, 2) + Mathf.Pow((float)Screen.height, 2)) / (dpi);
        if (m_screenDiagonalSize != oldDs) {
            string debugText = "Screen diagonal is " + m_screenDiagonalSize + " inches (dpi=" + dpi +")";
            FDebug.Log(debugText);
        }
    }
}
