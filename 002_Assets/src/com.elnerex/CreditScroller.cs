/*
 * Builds a looping credits roll. loadCredits reads the "Credits" text resource into a static line
 * array that the constructor needs, so it must run first. The constructor draws each line as a
 * centered string in its own font engine, turns them into one entity and tilts that entity by 40
 * degrees. Each update then moves the text up along its own axis, fades it by its world z, and
 * snaps it back to m_pos once alpha reaches 0.
 */
using System;
using UnityEngine;

public class CreditScroller : UiEntityBase
{
    private FFontEngine m_fontEngine;
    private static string[] lines;
    public Vector3 m_pos;
    
    public CreditScroller(FEntityEngine entityEngine)
    {
        m_entityEngine = entityEngine;

        m_fontEngine = new FFontEngine(ResourcesDataBank.Instance.BillyFontMaterial, 10000, Main.m_mainCam, 0, true, new FCrop(0, 0, 0, 0), ResourcesDataBank.Instance.BillyFontProperties);
        m_fontEngine.m_charSpacingScale = 1;
        m_fontEngine.setGlobalScale(0.6f);

        m_pos = Main.m_mainCamTransform.position + new Vector3(0, -50, 20);

        createContent();

        // Turns the strings built by createContent into one entity at the origin, so createContent
        // must run before this call.
        m_entityId = m_fontEngine.createEntityFromEngineAndClear(m_entityEngine, Vector2.zero);

        if (m_entityId >= 0)
        {
            m_entityEngine.initEntityLogic(m_entityId, this);
            m_entityEngine.setEntityPhysicalScale(m_entityId, 0.1f);
        }

        m_entityEngine.setEntityPosition(m_entityId, m_pos);
        m_entityEngine.setEntityRotation(m_entityId, new Vector3(40, 0, -1));

        m_entityEngine.update();

        // Translate works in local space here, so this 45 shift follows the tilt applied above;
        // update must run first so that rotation is already in place.
        m_entityEngine.m_entities[m_entityId].visualData.m_transform.Translate(0, 45, 0);

    }

    public static void loadCredits() {
        string[] delimiter = { "\n" };
        TextAsset creditsAsset = Resources.Load("Credits") as TextAsset;
        lines = creditsAsset.text.Split(delimiter, StringSplitOptions.None);

    }

    public float createContent()
    {
        Vector2 pos = Vector2.zero;

        for (int i = 0; i < lines.Length; i++)
        {
            string line = lines[i];
            Color color = new Color(0.5f, 0.5f, 0.5f, 1);
            float fontSizeScale = 1;
            // A leading '<' marks a three-character tag that is always stripped: "<m>" scales to
            // 1.8, "<g>" uses the tutorial color at 1.3, and any other tag keeps the gray default.
            if (line.StartsWith("<"))
            {
                //grab styles from line
                string style = line.Substring(0, 3);
                line = line.Remove(0, 3);

                if (style.Equals("<m>")) fontSizeScale = 1.8f; //set style from style-string
                else if (style.Equals("<g>"))
                {
                    color = Colors.tutTextColor;
                    fontSizeScale = 1.3f;
                }
            }

            int stringId = m_fontEngine.createString(line.TrimEnd(), pos, fontSizeScale, FAlign.CENTER, FAlign.CENTER);

            m_fontEngine.setStringColor(stringId, color);

            // The pen drops 50 per unit of scale, so a "<m>" line uses 90; the returned value is
            // the total height of the text.
            pos.y -= 50 * fontSizeScale;
        }

        return Mathf.Abs(pos.y);
    }

    public override void update()
    {

        m_entityEngine.m_entities[m_entityId].visualData.m_transform.Translate(0, 0.2f, 0); // scroll lines upwards

        Vector3 pos = m_entityEngine.m_entities[m_entityId].visualData.m_transform.position;

        float alpha = 1 - ToolBox.getPositionBetween(pos.z, 700,1800);

        // An exact 0 means z has passed the end of the 700–1800 range, so the roll restarts from
        // its starting spot.
        if (alpha == 0) m_entityEngine.m_entities[m_entityId].visualData.m_transform.position = m_pos;

        m_entityEngine.setEntityAlpha(m_entityId, alpha);
  
    }

    public override void destroy()
    {
        m_entityEngine.removeEntity(m_entityId);
        m_fontEngine.destroy();
        m_fontEngine = null;
    }

}
