/*
 * Draws an immediate-mode GUI loading screen: a tiled background, a progress bar whose fill grows
 * with Curr_Progress, a tilted rocket image at the bar's tip, and a percentage label.
 * DrawLoadingScreen uses GUI calls, so it must run in Unity's GUI phase. Its first call lays out
 * every rect from the screen size at that moment and sets is_initialized, so later size changes
 * are ignored unless the flag is cleared. Nothing is drawn while is_ScreenOn is false, and
 * Curr_Progress is read as a percentage from 0 to 100.
 */
using UnityEngine;

public class LoadingScreen
{
    public static bool is_initialized = false;
    public static bool is_ScreenOn = false;

    const float Bar_Width = 50f;
    const float Bar_Height = 2f;

    public static float Curr_Progress = 0f;

    static float Screen_Width = 0f;
    static float Screen_Height = 0f;

    #region Texture and Rects [BackGround,Button,Bar and Text]
    static Texture TexBG;
    static Texture TexLoadingEnd;
    static Texture TexProgressNum;
    static Texture TexBar;
    static Texture TexBarFiller;
    static GUIStyle TextStyle ;
    static Rect Background;
    static Rect LoadingEndImage;
    static Rect LoadingValue;
    static Rect BarFiller;
    #endregion

    private static void initLoadingScreen()
    {
        float X = 0;
        float Y = 0;
        float W = 0;
        float H = 0;

        Screen_Width = Screen.width;
        Screen_Height = Screen.height;

        // Each texture loads once; a later re-initialization keeps the instances already loaded.
        if (TexBG == null)
            TexBG = Resources.Load("Menu/menu_background_tile") as Texture;

        if (TexLoadingEnd == null)
            TexLoadingEnd = Resources.Load("Shop/shop") as Texture;

        if (TexBar == null)
            TexBar = Resources.Load("InGame/Textures/planet_earth_gradient") as Texture;

        if (TexBarFiller == null)
            TexBarFiller = Resources.Load("InGame/Textures/planet_inverse_gradient") as Texture;

        //For background
        W = Screen_Height * 1.56f;
        H = Screen_Height * 1.56f;
        // Background tiles are squares 1.56 times the screen height, with two tiles more than fit.
        // At 1920x1080, W is 1684.8, the count is 1920/1684 + 2 = 3, and with integer 3/2 = 1, X
        // is 117.6 - 1684.8 = -1567.2, so tiles start at -1567.2, 117.6 and 1802.4.
        totalbgImages = (int)Screen_Width / (int)W + 2;
        X = (Screen_Width - W) / 2- ( totalbgImages / 2 * W);
        Y = -Screen_Height * 0.28f;
        Background = new Rect(X, Y, W, H);

        //For Loading End Image [rocket]
        X = Screen_Width * 0.75f * 1.02f;
        Y = (Screen_Height / 2) - (Screen_Width * 2 * 5 / 200);
        W = Screen_Width * 2 * 5 / 100;
        H = Screen_Width * 2 * 5 / 100;

        // A tilted rocket is moved down by 15% of its height.
        if (Rocket_Loader_RotatingAngle != 0)
            Y = Y + H * 0.15f;//Image Rotation

        LoadingEndImage = new Rect(X, Y, W, H);

        //For Bar UI + Filler Bar + Text

        X = Screen_Width * 0.5f / 2 - ((Screen_Width * 2 * 0.4f) / 100);
        Y = (Screen_Height / 2) - ((Screen_Width * 2 * 0.4f) / 100);
        W = ((Screen_Width * Bar_Width) / 100) + ((Screen_Width * 2 * 0.8f) / 100);
        H = (Screen_Width * 2 * 1.8f) / 100;
        BarFiller = new Rect(X, Y, W, H);


        X = Screen_Width * 0.5f / 2;
        Y = (Screen_Height / 2) + Screen_Width * 2 * 2 / 100;
        W = Screen_Width * 2 * 2 / 100;
        H = Screen_Width * 2 * 2 / 100;
        LoadingValue = new Rect(X, Y, W, H);
       
        TextStyle = new GUIStyle();
        // Font size follows the label box: at 1920 wide, H is 76.8, which gives size 51.
        TextStyle.fontSize = (int)(H / 1.5);
        TextStyle.fontStyle = FontStyle.Bold;
        TextStyle.normal.textColor = Color.green;


        is_initialized = true;
    }

    static int totalbgImages = 1;
    /// <summary>
    /// Normalized texture coordinates that select the sub-rectangle of the shop texture drawn as
    /// the rocket.
    /// </summary>
    static Rect Rocket = new Rect(0.15f, 0.88f, 0.12f, 0.12f);

    static float Rocket_Loader_RotatingAngle = 45;
    public static void DrawLoadingScreen()
    {

        if (!is_initialized)
            initLoadingScreen();

        if (is_ScreenOn)
        {
            // Fill width is Screen_Width * progress / 200, so 100% spans half the screen (960 px
            // at 1920 wide) and 50% gives 480 px; the width set in initLoadingScreen is replaced
            // on every draw.
            BarFiller.width =Screen_Width * (Bar_Width * Curr_Progress * 0.01f) / 100;
            // The rocket's left edge sits 3% of the screen width before the end of the fill, so it
            // moves with the bar tip.
            LoadingEndImage.x = (BarFiller.x + BarFiller.width) - Screen_Width * 0.03f;

            #region Background Bar + Filler Bar
            for (int i = 0; i < totalbgImages; i++)
            {
                Rect BgImage = new Rect(Background.x + Background.width * i,
                                        Background.y,
                                            Background.width,
                                            Background.height);
                GUI.DrawTexture(BgImage, TexBG);
            }

            GUI.DrawTexture(BarFiller,TexBarFiller);
            #endregion

            #region "Loading End" Image [Rocket]

            if (Rocket_Loader_RotatingAngle != 0)
            {
                //For rotating image pivot  in middle
                Vector2 pivotPoint = new Vector2(LoadingEndImage.x + (LoadingEndImage.width / 2),
                                                 LoadingEndImage.y + (LoadingEndImage.height / 2));

                // RotateAroundPivot changes GUI.matrix for everything drawn afterwards; the
                // opposite rotation below restores it so the label is not tilted.
                GUIUtility.RotateAroundPivot(Rocket_Loader_RotatingAngle, pivotPoint);

            }
    
            GUI.DrawTextureWithTexCoords(LoadingEndImage, TexLoadingEnd, Rocket);

            if (Rocket_Loader_RotatingAngle != 0)
            {
            
                //For rotating image pivot  in middle
                Vector2 pivotPoint = new Vector2(LoadingEndImage.x + (LoadingEndImage.width / 2),
                                                    LoadingEndImage.y + (LoadingEndImage.height / 2));
                GUIUtility.RotateAroundPivot(-Rocket_Loader_RotatingAngle, pivotPoint);
            }
            #endregion

            #region Text
    
            // Values below 10 get a leading zero: 5 shows as 05 %, and 7.5 as 07.5 %.
            if (Curr_Progress < 10)
                GUI.Label(LoadingValue, "0" + Curr_Progress + " %",TextStyle);
            else
                GUI.Label(LoadingValue, Curr_Progress + " %", TextStyle);
            #endregion
        }
    }
}
