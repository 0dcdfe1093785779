public enum ColType
{
	basic, // "normal" colision type: colrects are based on the entity visuals
	environment // custom colision type: colrects are loaded from an external file
}
