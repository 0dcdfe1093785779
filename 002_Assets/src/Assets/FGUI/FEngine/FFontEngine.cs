/*
 * Builds text out of sprites. A font description is parsed once per asset into a static table of
 * glyph metrics: the binary reader handles the four language sheets, and a line reader handles
 * every other font. An FSpriteEngine sized to the font atlas then draws the glyphs. Each string
 * gets an invisible anchor sprite, and its glyphs become child sprites placed from xAdvance,
 * offsets, LineHeight and BaseLine, so moving, rotating, coloring or removing the anchor acts on
 * the whole string. Straight, circular, word-wrapped and drop-shadowed layouts all read the same
 * cached metrics and the engine's global scale.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using System;

public class FFontEngine
{
    /// <summary>
    /// Places the engine's sprites at the world origin; the other constructor takes an explicit
    /// position.
    /// </summary>
    public FFontEngine(Material p_fontMaterial, int maxCharacters, Camera cam, int layer, bool useDynamicMeshResize, FCrop crop, TextAsset p_fontProperties, Shader p_shader = null, bool p_checkMandatorySheet = true, float p_lineHeightScale = 1f)
    {
        CreateFontEngine(p_fontMaterial, maxCharacters, cam, layer, useDynamicMeshResize, crop, p_fontProperties, Vector3.zero, p_shader, p_checkMandatorySheet, p_lineHeightScale);
    }

    public FFontEngine(Material p_fontMaterial, int maxCharacters, Camera cam, int layer, bool useDynamicMeshResize, FCrop crop, TextAsset p_fontProperties, Vector3 p_position, Shader p_shader = null, bool p_checkMandatorySheet = true, float p_lineHeightScale = 1f)
    {
        CreateFontEngine(p_fontMaterial, maxCharacters, cam, layer, useDynamicMeshResize, crop, p_fontProperties, p_position, p_shader, p_checkMandatorySheet, p_lineHeightScale);
    }

    /// <summary>
    /// Glyph tables shared by every FFontEngine, keyed by the properties asset. The first engine to
    /// use an asset parses it, so the crop and language offsets in effect at that moment apply to
    /// all later users of the same asset.
    /// </summary>
    private static Dictionary<TextAsset,FProperties> s_fontsProperties = new Dictionary<TextAsset,FProperties>();
    /// <summary>
    /// Key into s_fontsProperties for this engine's font; after CreateFontEngine it may be a
    /// language sheet rather than the asset passed in.
    /// </summary>
    private TextAsset m_properties;
	/// <summary>
	/// Multiplier on the spacing between lines in createString; the Japanese sheet raises it to 1.2
	/// times the given value.
	/// </summary>
	private float m_lineHeightScale;

	/// <summary>
	/// Factor applied on top of every scale given to setGlobalScale; it starts at 1.
	/// </summary>
	private float m_scaleComingFromFont = 1.0f;

    /// <summary>
    /// Extra multiplier on each glyph's advance; CreateFontEngine resets it to 1.
    /// </summary>
    public float m_charSpacingScale;
    /// <summary>
    /// Height of the last string built by createString, measured as the distance the pen moved down
    /// over all its lines.
    /// </summary>
    public float m_lastStringHeight;

    public FSpriteEngine m_spriteEngine;

    /// <summary>
    /// Loads the specified font(rtexture source), with the given number of maximum characters.
    /// </summary>
    private void CreateFontEngine(Material p_fontMaterial, int maxCharacters, Camera cam, int layer, bool useDynamicMeshResize, FCrop crop, TextAsset p_fontProperties, Vector3 p_position, Shader p_shader, bool p_checkMandatorySheet, float p_lineHeightScale)
    {
		m_lineHeightScale = p_lineHeightScale;

        // Set only when a language sheet replaces the given font; it selects the binary parser
        // below instead of the text parser.
        bool mandatorySheetOk = false;
		// These offsets are added to the parsed base line and line height, and they stay zero for
		// fonts other than the language sheets.
		int offsetBaseLine = 0;
		int offsetLineHeight = 0;

        if (p_checkMandatorySheet)
        {
            // For the four languages with their own sheets, the caller's material and properties
            // are swapped for those from ResourcesDataBank; other languages keep the arguments.
            switch (Strings.currentLanguage)
            {
                case Language.KOR:
                    p_fontMaterial = ResourcesDataBank.Instance.KoreanFontMaterial;
                    p_fontProperties = ResourcesDataBank.Instance.KoreanFontProperties;
                    mandatorySheetOk = true;
                    offsetBaseLine = -33;
					offsetLineHeight = -1;
                    break;
                case Language.JPN:
                    p_fontMaterial = ResourcesDataBank.Instance.JapaneseFontMaterial;
                    p_fontProperties = ResourcesDataBank.Instance.JapaneseFontProperties;
                    mandatorySheetOk = true;
                    offsetBaseLine = -26;
					// Japanese leaves offsetLineHeight at zero and widens the line spacing through
					// m_lineHeightScale instead.
					m_lineHeightScale *= 1.2f;
                    break;
                case Language.CHI:
                    p_fontMaterial = ResourcesDataBank.Instance.ChineseFontMaterial;
                    p_fontProperties = ResourcesDataBank.Instance.ChineseFontProperties;
                    mandatorySheetOk = true;
                    offsetBaseLine = -33;
					offsetLineHeight = -1;
                    break;
                case Language.RUS:
                    p_fontMaterial = ResourcesDataBank.Instance.RussianFontMaterial;
                    p_fontProperties = ResourcesDataBank.Instance.RussianFontProperties;
                    mandatorySheetOk = true;
                    offsetBaseLine = -36;
					offsetLineHeight = -1;
                    break;
            }
        }

        // Every font loses 8 from its line height; for Korean this gives -1 - 8 = -9 added to the
        // value in the file.
        offsetLineHeight = offsetLineHeight - 8;

		// Load the font properties
		m_properties = p_fontProperties;

        // Parse only once per asset; a second engine with the same asset goes straight to creating
        // its sprite engine.
        if (!s_fontsProperties.ContainsKey(p_fontProperties))
        {
            float startTime = Time.realtimeSinceStartup;

            s_fontsProperties.Add(m_properties, new FProperties());

            FProperties p = s_fontsProperties[m_properties];

            Dictionary<uint, FCharacter> characters = p.Characters;

            if (mandatorySheetOk)
            {
                // Binary layout as read here: 4 leading bytes are skipped, then come blocks of one
                // type byte and an Int32 size followed by that many payload bytes.
                BinaryReader binaryFileReader = new BinaryReader(new MemoryStream(p_fontProperties.bytes));
                binaryFileReader.ReadBytes(4);

                while (binaryFileReader.BaseStream.Position < binaryFileReader.BaseStream.Length)
                {
                    byte blockType = binaryFileReader.ReadByte();
                    int blockSize = binaryFileReader.ReadInt32();
                    if (blockType == 4) // CHARS
                    {
                        // Each glyph record is 20 bytes: a UInt32 id, four UInt16 for the atlas
                        // rectangle, three Int16 for offsets and advance, and 2 skipped bytes, so
                        // blockSize / 20 records are read.
                        int elementBlockSize = 20;
                        for (int i = 0; i < blockSize; i += elementBlockSize)
                        {
                            uint letterId = binaryFileReader.ReadUInt32();
                            // Dictionary.Add throws if the same id appears twice, so ids must be
                            // unique within a font.
                            characters.Add(letterId, new FCharacter());
                            FCharacter character = characters[letterId];
                            // Crop shrinks the atlas rectangle inward: x = 10 and width = 20 with
                            // cropLeft 1 and cropRight 2 give x = 11 and width = 17.
                            character.x = (int)binaryFileReader.ReadUInt16() + crop.cropLeft;
                            character.y = (int)binaryFileReader.ReadUInt16() + crop.cropTop;
                            character.width = (int)binaryFileReader.ReadUInt16() - crop.cropRight - crop.cropLeft;
                            character.height = (int)binaryFileReader.ReadUInt16() - crop.cropBottom - crop.cropTop;
                            character.offsetX = (int)binaryFileReader.ReadInt16();
                            character.offsetY = (int)binaryFileReader.ReadInt16();
                            character.xAdvance = (int)binaryFileReader.ReadInt16();
                            binaryFileReader.ReadBytes(2);
                        }
                    }
                    else if (blockType == 2) // COMMON
                    {
						p.LineHeight = (int)binaryFileReader.ReadUInt16() + offsetLineHeight;
						p.BaseLine = (int)binaryFileReader.ReadUInt16() + offsetBaseLine;
                        p.Width = (int)binaryFileReader.ReadUInt16();
                        p.Height = (int)binaryFileReader.ReadUInt16();
                        // Only the first 8 bytes of the common block are used; the rest is skipped
                        // so the stream lands on the next block header.
                        binaryFileReader.ReadBytes(blockSize - 8);
                    }
                    else
                    {
                        // Unknown block types are skipped whole.
                        binaryFileReader.ReadBytes(blockSize);
                    }
                }
                binaryFileReader.Close();
            }
            else
            {
                // Splitting on both space and '=' puts each key and its value in separate entries,
                // so values sit at even indices: "char id=65 x=3" gives char, id, 65, x, 3.
                char[] seps = { ' ', '=' };
                StringReader reader = new StringReader(p_fontProperties.text);
                string line;

                while ((line = reader.ReadLine()) != null)
                {
                    // An empty line would split to no entries, and reading splits[0] would then
                    // throw.
                    if (line == string.Empty)
                        continue;

                    string[] splits = line.Split(seps, StringSplitOptions.RemoveEmptyEntries);

					// Lines whose first word is neither char nor common are ignored.
					if (splits[0] == "char") // Characters data
                    {
                        uint letterId = Convert.ToUInt32(splits[2]);

                        characters.Add(letterId, new FCharacter());

                        FCharacter character = characters[letterId];
                        character.x = Convert.ToInt32(splits[4]) + crop.cropLeft;
                        character.y = Convert.ToInt32(splits[6]) + crop.cropTop;
                        character.width = Convert.ToInt32(splits[8]) - crop.cropRight - crop.cropLeft;
                        character.height = Convert.ToInt32(splits[10]) - crop.cropBottom - crop.cropTop;
                        character.offsetX = Convert.ToInt32(splits[12]);
                        character.offsetY = Convert.ToInt32(splits[14]);
                        character.xAdvance = Convert.ToInt32(splits[16]);
                    }
                    else if (splits[0] == "common") // Properties
                    {
						p.LineHeight = Convert.ToSingle(splits[2]) + offsetLineHeight;
						p.BaseLine = Convert.ToInt32(splits[4]) + offsetBaseLine;
						p.Width = Convert.ToInt32(splits[6]);
						p.Height = Convert.ToInt32(splits[8]);
                    }
                }
                reader.Close();
            }

            FDebug.Log("Loaded font in " + (Time.realtimeSinceStartup - startTime) + " seconds");
        }

        // The sprite engine is sized to the atlas Width and Height from the common block, so it
        // must be created after parsing; the material may be the language sheet's.
        m_spriteEngine = new FSpriteEngine(p_fontMaterial, cam, layer, maxCharacters, s_fontsProperties[m_properties].Width, s_fontsProperties[m_properties].Height, useDynamicMeshResize, true, p_position,p_shader);

        m_charSpacingScale = 1;
    }

    /// <summary>
    /// The given scale times m_scaleComingFromFont goes to the sprite engine; the layout methods
    /// read the engine's m_globalScale when they compute engineScale.
    /// </summary>
    public void setGlobalScale(float scale)
    {
        m_spriteEngine.setEngineGlobalScale(scale * m_scaleComingFromFont);
    }

    /// <summary>
    /// Drops the sprite engine. After this, update is the only method here that checks for null;
    /// every other method dereferences m_spriteEngine directly.
    /// </summary>
    public void destroy()
    {

        m_spriteEngine.destroy();
        m_spriteEngine = null;
    }

    /// <summary>
    /// Updates all the text.
    /// </summary>
    public void update()
    {
        if (m_spriteEngine != null)
            m_spriteEngine.update();
    }

    /// <summary>
    /// Obliterates / clears all the strings. Basically removes all the letters.
    /// </summary>
    public void clear()
    {
        m_spriteEngine.clear();
    }

    /// <summary>
    /// Obliterates / clears all the strings associated with the anchor. Basically removes all the letters of an anchor.
    /// </summary>
    public void removeStringWithAnchor(int anchorId)
    {
        m_spriteEngine.removeSprite(anchorId);
    }

    /// <summary>
    /// Sums each character's xAdvance times m_globalScale, size and m_charSpacingScale; characters
    /// missing from the font are logged and add nothing. With advances 10 and 12, global scale 1,
    /// size 0.5 and spacing 1, "ab" measures 11. Only the pen advance counts, not glyph offsets or
    /// widths.
    /// </summary>
    public float getStringWidth(string s, float size)
    {
        float width = 0f;
        float engineScale = m_spriteEngine.m_globalScale * size;

        for (int i = 0; i < s.Length; i++)
        {
            // Each UTF-16 code unit is looked up as its own id.
            uint c = s[i];

            if (!s_fontsProperties[m_properties].Characters.ContainsKey(c))
            {
                Debug.LogError("Missing char: " + (char)c + "(" + c + ")");
            }
            else
            {
                width += s_fontsProperties[m_properties].Characters[c].xAdvance * engineScale * m_charSpacingScale;
            }
        }

        return width;
    }

    /// <summary>
    /// Returns true when at least one character is not a plain space; an empty or all-space string
    /// returns false, while tabs or newlines count as showable.
    /// </summary>
    public static bool canStringBeShown(string s)
    {
        string blankCharacter = " ";
        int blank = blankCharacter.ToCharArray()[0];
        bool result = false;

        for (int i = 0; i < s.Length; i++)
        {
            uint c = s[i];

            if (c != blank)
            {
                result = true;
            }
        }

        return result;
    }

    /// <summary>
    /// Makes an anchor sprite with an empty frame at pos and lays the string around it; a negative
    /// id from addSprite is returned unchanged and no letters are built.
    /// </summary>
    public int createRadialString(string _string, Vector3 pos, float size, float radius, float startAngle, int mirrors, bool flipped, FAlign align)
    {
        int anchorId = m_spriteEngine.addSprite(pos.x, pos.y, pos.z, new FFrame(0, 0, 0, 0));
        if (anchorId >= 0)
        {
            createRadialString(anchorId, _string, size, radius, startAngle, mirrors, flipped, align);
        }

        return anchorId;
    }

    /// <summary>
    /// Rebuilds the anchor's children as glyphs on a circle of the given radius around the anchor,
    /// repeated mirrors + 1 times at equal angular spacing. Angles are in degrees: 0 points along
    /// +y, and increasing angles run clockwise, or counter-clockwise when flipped.
    /// </summary>
    public void createRadialString(int anchorId, string _string, float size, float radius, float startAngle, int mirrors, bool flipped, FAlign align)
    {
        int mirror = mirrors + 1;

        if (anchorId >= 0)
        {
            m_spriteEngine.removeAndDeleteAllChildrenFromSprite(anchorId);

            Vector3 pos = m_spriteEngine.m_sprites[anchorId].globalPos;
            m_spriteEngine.setSpriteVisibility(anchorId, false, false);

            // mirrors = 2 gives three copies 120 degrees apart.
            float mirrorGap = 360f / mirror;
            float mirrorAngle = 0;

            float engineScale = m_spriteEngine.m_globalScale * size;

            float circumferenceLength = Mathf.PI * radius * 2;
            // Degrees per world unit along the circle: radius 100 gives a circumference of about
            // 628.3 and about 0.573 degrees per unit. A radius of zero makes this value infinite.
            float unitAngle = 360 / circumferenceLength;

            // Despite its name, this first holds the string's length in world units (advance times
            // engineScale, without m_charSpacingScale); it becomes an angle only when multiplied
            // by unitAngle below.
            float stringAngle = 0;

            for (int i = 0; i < _string.Length; i++)
            {
                uint letterId = _string[i];

                if (s_fontsProperties[m_properties].Characters.ContainsKey(letterId))
                {
                    stringAngle += s_fontsProperties[m_properties].Characters[letterId].xAdvance * engineScale;
                }
            }

            // For align left, the starting angle needs to be the position angle, then no need to add/subtract anything

            if (align == FAlign.LEFT)
            {
                stringAngle = 0;
            }
            else if (align == FAlign.RIGHT)
            {
                // Right alignment doubles the length so the start moves back by the whole string
                // instead of half. CENTER and any other value keep the full length, which centers
                // the text on startAngle.
                stringAngle *= 2;
            }

            // Centered text 50 units long at 0.573 degrees per unit starts about 14.3 degrees
            // before startAngle, or after it when flipped.
            if (flipped)
            {
                startAngle += (unitAngle * stringAngle) * 0.5f;
            }
            else
            {
                startAngle -= (unitAngle * stringAngle) * 0.5f;
            }

            for (int i = 0; i < mirror; i++)
            {
                // Each mirror restarts from the aligned start angle plus its own offset.
                float angle = startAngle + mirrorAngle;

                foreach (uint letterId in _string)
                {
                    if (!s_fontsProperties[m_properties].Characters.ContainsKey(letterId))
                    {
                        continue;
                    }

                    // stepAngle is the glyph's scaled advance turned into degrees; halfCenterAngle
                    // points at the middle of the glyph's drawn rectangle.
                    float stepAngle = unitAngle * (s_fontsProperties[m_properties].Characters[letterId].xAdvance * m_charSpacingScale * engineScale);
                    float halfCenterAngle = unitAngle * ((s_fontsProperties[m_properties].Characters[letterId].offsetX + s_fontsProperties[m_properties].Characters[letterId].width * 0.5f) * engineScale);
                    // letterHeight is the glyph center's height above the middle of the line,
                    // added to the radius. With LineHeight 40, offsetY 10 and height 20 it is 20 -
                    // 10 - 10 = 0, so that glyph sits exactly on the radius.
                    float letterHeight = (s_fontsProperties[m_properties].LineHeight - s_fontsProperties[m_properties].Characters[letterId].offsetY - s_fontsProperties[m_properties].Characters[letterId].height * 0.5f) * engineScale;
                    letterHeight -= s_fontsProperties[m_properties].LineHeight * 0.5f * engineScale;

                    if (flipped)
                    {
                        stepAngle = -stepAngle;
                        halfCenterAngle = -halfCenterAngle;
                    }

                    // Sine for x and cosine for y measure the angle from +y: 0 degrees puts the
                    // glyph directly above the anchor, 90 degrees directly to its right.
                    float letterAngle = (angle + halfCenterAngle) * Mathf.Deg2Rad;

                    // Instead of creating a new anchor for each letter, we move the pos again just for letters, to match the simulated circle.

                    float xOffset = Mathf.Sin(letterAngle) * (radius + letterHeight);
                    float yOffset = Mathf.Cos(letterAngle) * (radius + letterHeight);

                    Vector3 individualLetterPos = pos;
                    individualLetterPos.x += xOffset;
                    individualLetterPos.y += yOffset;

                    // Zero-width glyphs such as spaces get no sprite but still advance the angle.
                    if (s_fontsProperties[m_properties].Characters[letterId].width > 0)
                    {
                        FFrame f = new FFrame(s_fontsProperties[m_properties].Characters[letterId].x, s_fontsProperties[m_properties].Characters[letterId].y, s_fontsProperties[m_properties].Characters[letterId].width, s_fontsProperties[m_properties].Characters[letterId].height, flipped, flipped);

                        int spriteIdCornered = m_spriteEngine.addSprite(individualLetterPos.x, individualLetterPos.y, individualLetterPos.z, f);

                        if (spriteIdCornered >= 0)
                        {
                            m_spriteEngine.addChildToSprite(anchorId, spriteIdCornered, true, true, true, true);
                            // Each glyph is turned by the negative of the angle at the middle of
                            // its advance.
                            m_spriteEngine.setSpriteRotation(spriteIdCornered, new Vector3(0, 0, -(angle + stepAngle * 0.5f)));
                            m_spriteEngine.setSpriteScale(spriteIdCornered, size);
                        }
                    }

                    angle += stepAngle;
                }

                mirrorAngle += mirrorGap;
            }
        }
    } 

    /// <summary>
    /// Creates a anchor with string and returns the ID of the anchor.
    /// Note: Size doesn't change the texel size of the font. It adjusts the size according to the set value.
    /// </summary>
    public int createString(string _string, Vector3 pos, float size, FAlign xAlign = FAlign.LEFT, FAlign yAlign = FAlign.CENTER)
    {
        return createString(_string, pos, size, xAlign, yAlign, -1.0f);
    }

    /// <summary>
    /// Creates an anchor with an empty frame at pos and builds the string on it; a negative
    /// justifyWidth turns justification off, and a failed addSprite returns its negative id with
    /// nothing built.
    /// </summary>
    public int createString(string _string, Vector3 pos, float size, FAlign xAlign, FAlign yAlign, float justifyWidth)
    {
        int spriteId = m_spriteEngine.addSprite(pos.x, pos.y, pos.z, new FFrame(0, 0, 0, 0));

        if (spriteId >= 0)
        {
            createString(spriteId, _string, size, xAlign, yAlign, justifyWidth);
        }

        return spriteId;
    }

    /// <summary>
    /// Changes the string of a anchor.
    /// Note: Size doesn't change the texel size of the font. It adjusts the size according to the set value.
    /// </summary>
    public void createString(int anchorId, string _string, float size, FAlign xAlign, FAlign yAlign)
    {
        createString(anchorId, _string, size, xAlign, yAlign, -1.0f);
    }

    /// <summary>
    /// Rebuilds the anchor's glyph children. Lines split on '\n' are stacked downward by LineHeight
    /// times m_lineHeightScale, and each line is aligned horizontally around the anchor. With a
    /// positive justifyWidth, each line is also stretched at its spaces to that width. A negative
    /// anchorId does nothing.
    /// </summary>
    public void createString(int anchorId, string _string, float size, FAlign xAlign, FAlign yAlign, float justifyWidth)
    {
        if (anchorId >= 0)
        {
            m_spriteEngine.removeAndDeleteAllChildrenFromSprite(anchorId);

            Vector3 pos = m_spriteEngine.m_sprites[anchorId].globalPos;
            // The anchor itself is hidden; only its glyph children are drawn.
            m_spriteEngine.setSpriteVisibility(anchorId, false, false);

            float engineScale = m_spriteEngine.m_globalScale * size;

            string[] lines = _string.Split('\n');

            string blankCharacter = " ";

            // Moves down half a scaled line before vertical alignment is applied.
            pos.y -= s_fontsProperties[m_properties].LineHeight * 0.5f * engineScale;

            int numberOfLines = lines.GetLength(0);

            // Total block height: 3 lines with LineHeight 30, engineScale 1 and m_lineHeightScale
            // 1 give 90. CENTER raises the start by 45 (net +30 after the half-line drop) and
            // BOTTOM raises it by 90, while other values keep it.
            float height = numberOfLines * s_fontsProperties[m_properties].LineHeight * engineScale * m_lineHeightScale;

            if (yAlign == FAlign.CENTER)
            {
                pos.y += height * 0.5f;
            }
            else if (yAlign == FAlign.BOTTOM)
            {
                pos.y += height;
            }

            // Holds the start height only until the loop ends; it then becomes the total distance
            // moved down.
            m_lastStringHeight = pos.y;


            foreach (string thisLine in lines)
            {
                float backupWidth = 0f;
				float scale = m_charSpacingScale;

                backupWidth = 0f;

                // The first pass measures the line and logs characters missing from the font; the
                // placing pass below skips them silently.
                for (int i = 0; i < thisLine.Length; i++)
                {
                    uint letterId = thisLine[i];

                    if (!s_fontsProperties[m_properties].Characters.ContainsKey(letterId))
                    {
                        Debug.LogError("Missing char: " + (char)letterId + "(" + letterId + ")");
                    }
                    else
                    {
                        backupWidth += s_fontsProperties[m_properties].Characters[letterId].xAdvance * engineScale * scale;
                    }
                }

                int numberOfWords = 0;
                string[] words;
                float widthIncrease = 0.0f;

                if (justifyWidth > 0.0f)
                {
                    char[] seps = { ' ' };
                    // Words are runs between spaces; empty entries from repeated spaces are left
                    // out of the count.
                    words = thisLine.Split(seps, StringSplitOptions.RemoveEmptyEntries);
                    numberOfWords = words.Length;

                    // Avoid division by 0
                    if (numberOfWords < 2)
                    {
                        // With zero or one word the divisor becomes 1, so the whole missing width
                        // goes to each space in the line.
                        numberOfWords = 2;
                    }

                    widthIncrease = (justifyWidth - backupWidth) / (numberOfWords - 1);

                    if (widthIncrease < 0.0f)
                    {
                        widthIncrease = 0.0f;
                    }

                    // The aligned width includes the gaps, so RIGHT and CENTER alignment use the
                    // justified width.
                    backupWidth += widthIncrease * (numberOfWords - 1);
                }

                float xPos = 0;

                // The pen starts at the anchor for LEFT, a full line width to the left for RIGHT
                // and half a width to the left for CENTER; other values act as LEFT.
                if (xAlign == FAlign.LEFT)
                {
                    xPos = 0;
                }
                else if (xAlign == FAlign.RIGHT)
                {
                    xPos = -backupWidth;
                }
                else if (xAlign == FAlign.CENTER)
                {
                    xPos = -backupWidth * 0.5f;
                }

                Vector3 letterPos = pos;
                letterPos.x += xPos;

                foreach (uint letterId in thisLine)
                {
                    if (!s_fontsProperties[m_properties].Characters.ContainsKey(letterId))
                    {
                        continue;
                    }

                    Vector3 cornerLetterPos = letterPos;
                    // Glyph sprites are positioned at the center of their rectangle: x moves by
                    // offsetX plus half the width, scaled with m_charSpacingScale just as the
                    // advance is.
                    cornerLetterPos.x += (s_fontsProperties[m_properties].Characters[letterId].offsetX + s_fontsProperties[m_properties].Characters[letterId].width * 0.5f) * engineScale * scale;
                    // y rises by LineHeight minus offsetY and half the height, then drops by
                    // BaseLine, scaled by engineScale only. With LineHeight 40, offsetY 5, height
                    // 20, BaseLine 30 and scale 1 the net shift is -5.
                    cornerLetterPos.y += (s_fontsProperties[m_properties].LineHeight - s_fontsProperties[m_properties].Characters[letterId].offsetY - s_fontsProperties[m_properties].Characters[letterId].height * 0.5f) * engineScale;
                    cornerLetterPos.y -= s_fontsProperties[m_properties].BaseLine * engineScale;

                    if (s_fontsProperties[m_properties].Characters[letterId].width > 0)
                    {
                        FFrame f = new FFrame(s_fontsProperties[m_properties].Characters[letterId].x, s_fontsProperties[m_properties].Characters[letterId].y, s_fontsProperties[m_properties].Characters[letterId].width, s_fontsProperties[m_properties].Characters[letterId].height);

                        int spriteIdCornered = m_spriteEngine.addSprite(cornerLetterPos.x, cornerLetterPos.y, cornerLetterPos.z, f);

                        if (spriteIdCornered >= 0)
                        {
                            m_spriteEngine.setSpriteScale(spriteIdCornered, size);
                            m_spriteEngine.addChildToSprite(anchorId, spriteIdCornered, true, true, true, true);
                        }
                    }

                    // The justify gap is added after every space character, including repeated
                    // spaces that were not counted as word breaks.
                    if (justifyWidth > 0.0f && letterId == blankCharacter.ToCharArray()[0])
                    {
                        letterPos.x += widthIncrease;
                    }

                    letterPos.x += s_fontsProperties[m_properties].Characters[letterId].xAdvance * engineScale * scale;
                }

				// The next line starts one scaled line lower.
				pos.y -= s_fontsProperties[m_properties].LineHeight * engineScale * m_lineHeightScale;
            }

            // This equals lines times LineHeight times engineScale times m_lineHeightScale, for
            // example 90 for the three-line case above.
            m_lastStringHeight = Mathf.Abs(pos.y - m_lastStringHeight);
        }
    }

    /// <summary>
    /// Creates an anchor at pos with z = 0 and fills it with a shadowed string; a negative id from
    /// addSprite is returned without building anything.
    /// </summary>
    public int createDropShadowString(string _string, Vector2 pos, float size, Color textColor, FAlign xAlign, FAlign yAlign)
    {
        int idForAnchor = m_spriteEngine.addSprite(pos.x, pos.y, 0, new FFrame(0, 0, 0, 0));
        if (idForAnchor >= 0)
            updateDropShadowString(idForAnchor, _string, size, textColor, xAlign, yAlign);
        return idForAnchor;
    }

    /// <summary>
    /// Replaces the anchor's children with two containers holding the same string: the text at the
    /// anchor's position and a black copy offset right and down. anchorId must be a valid sprite
    /// id, because m_sprites is indexed with it without a check.
    /// </summary>
    public void updateDropShadowString(int anchorId, string _string, float size, Color textColor, FAlign xAlign, FAlign yAlign)
    {
        if (anchorId >= 0)
        {
            m_spriteEngine.removeAndDeleteAllChildrenFromSprite(anchorId);
        }

        this.setStringColor(anchorId, textColor);

        // HARDFIX: Needed as almost all fonts (except from latin ones) are not properly generated and need care of them

        float displaceDropShadow;
        if (Strings.currentLanguage == Language.KOR || Strings.currentLanguage == Language.CHI || Strings.currentLanguage == Language.JPN || Strings.currentLanguage == Language.RUS)
        {
            displaceDropShadow = 1.0f;
        }
        else
        {
            displaceDropShadow = 3.0f;
        }

        Vector3 pos = m_spriteEngine.m_sprites[anchorId].globalPos;
        int textSprite = m_spriteEngine.addSprite(pos.x, pos.y, 0, new FFrame(0, 0, 0, 0));
        // The shadow shifts right by displaceDropShadow and down by the same amount.
        int darkContainerSprite = m_spriteEngine.addSprite(pos.x + displaceDropShadow, pos.y - displaceDropShadow, 0, new FFrame(0, 0, 0, 0));
        
        // The shadow is built and colored black before the text. Each createString call overwrites
        // m_lastStringHeight, so afterwards it reflects the text copy.
        createString(darkContainerSprite, _string, size, xAlign, yAlign);
        setStringColor(darkContainerSprite, Color.black);
        createString(textSprite, _string, size, xAlign, yAlign);
        
        // Fixed orders 1 and 200 give the shadow container and the text container distinct sort
        // orders.
        m_spriteEngine.setSpriteOrder(darkContainerSprite, 1, true);
        m_spriteEngine.setSpriteOrder(textSprite, 200, true);
        
        // Ordering will now be handled separately for script and drop shadow
        
        m_spriteEngine.addChildToSprite(anchorId, textSprite, true, true, true, true);
        m_spriteEngine.addChildToSprite(anchorId, darkContainerSprite, true, true, false, true);
    }

    /// <summary>
    /// Wraps greedily to columnWidth, then builds the result with createString, justified to
    /// columnWidth when justify is set. Each word is measured with one trailing space, and a break
    /// goes in front of a word when the running width plus that word exceeds columnWidth. With
    /// column 100 and words measuring 40, 40 and 30, the third word starts a new line because 80 +
    /// 30 &gt; 100.
    /// </summary>
    public int createTextBox(string _string, Vector3 pos, float size, FAlign xAlign, FAlign yAlign, float columnWidth, bool justify = false)
    {
        string[] seps = { " " };

        // Padding '\n' with spaces makes each break a word of its own after the split.
        _string = _string.Replace("\n", " \n ");

        string[] words = _string.Split(seps, StringSplitOptions.RemoveEmptyEntries);

        string finalString = string.Empty;

        int w = 0;

        float lineWidth = 0f;

        string word = string.Empty;
        float wordWidth = 0f;


        for (; w < words.Length; w++)
        {
            // An explicit break resets the line width and has zero width itself, so it never
            // triggers an extra break.
            if (words[w].Equals("\n"))
            {
                word = words[w];
                wordWidth = 0f;
                lineWidth = 0f;
            }
            else
            {
                word = words[w] + " ";
                wordWidth = getStringWidth(word, size);
            }

            // A word wider than the column ends up alone on its own line.
            if ((lineWidth) + wordWidth > columnWidth)
            {
                finalString += "\n";
                lineWidth = 0;
            }

            finalString += word;

            lineWidth += wordWidth;
        }

        return createString(finalString, pos, size, xAlign, yAlign, justify ? columnWidth : -1.0f);
    }

    public int createEntityFromEngineAndClear(FEntityEngine entityEngine, Vector3 position)
    {
        return m_spriteEngine.createEntityFromEngineAndClear(entityEngine, position);
    }

    /// <summary>
    /// Sets the angle of an anchor.
    /// </summary>
    public void setStringOrientation(int anchorId, float angle)
    {
        // The children and then the anchor get the same absolute z angle in degrees.
        Vector3 angles = new Vector3(0.0f, 0.0f, angle);
        m_spriteEngine.setSpriteChildRotation(anchorId, angles);
        m_spriteEngine.setSpriteRotation(anchorId, angles);
    }

    public void rotateString(int anchorId, float angle)
    {
        float newAngle;

        // In 2D mode the current angle comes from the sprite's angle field; otherwise it comes
        // from the rotation's Euler z, which Unity reports between 0 and 360, so 350 plus 20 is
        // passed on as 370.
        if (m_spriteEngine.m_2dMode)
        {
            newAngle = m_spriteEngine.m_sprites[anchorId].angle + angle;
        }
        else
        {
            newAngle = m_spriteEngine.m_sprites[anchorId].rotation.eulerAngles.z + angle;
        }

        setStringOrientation(anchorId, newAngle);
    }

    /// <summary>
    /// Sets the scale of an anchor.
    /// </summary>
    public void setStringScale(int anchorId, float scale)
    {
        // Children get the scale before the anchor, matching setStringOrientation.
        m_spriteEngine.setSpriteChildScale(anchorId, scale);
        m_spriteEngine.setSpriteScale(anchorId, scale);
    }

    /// <summary>
    /// Sets the global 2d position of an anchor.
    /// </summary>
    public void setStringPosition(int anchorId, Vector2 pos)
    {
        m_spriteEngine.setSpritePosition(anchorId, pos, false);
    }

    /// <summary>
    /// Sets the color of an anchor.
    /// </summary>
    public void setStringColor(int anchorId, Color color)
    {
        m_spriteEngine.setSpriteColor(anchorId, color, false);
    }

    /// <summary>
    /// Sets the visibility of an anchor.
    /// </summary>
    public void setStringVisibility(int anchorId, bool p_visible)
    {
        m_spriteEngine.setSpriteVisibility(anchorId, p_visible, true);
    }

    /// <summary>
    /// Changes the alpha of an anchor.
    /// </summary>
    public void setStringAlpha(int anchorId, float alpha)
    {
        m_spriteEngine.setSpriteAlpha(anchorId, alpha);
    }

    /// <summary>
    /// Truncates a string to fit a width by removing characters from its end.
    /// </summary>
    public string chopStringToFit(string s, float textScale, float maxWidth)
    {
        // Drops one trailing character at a time and re-measures the whole string with
        // getStringWidth on each pass, so missing characters are logged once per pass; no ellipsis
        // is added.
        while (getStringWidth(s, textScale) > maxWidth)
        {
            s = s.Substring(0, s.Length - 1);
        }

        return s;
    }
}
