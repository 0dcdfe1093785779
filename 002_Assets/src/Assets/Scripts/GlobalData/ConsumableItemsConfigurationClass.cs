/*
 * Serializable settings describe consumable items: each item has an id, a price and a list of
 * effects (type, operand, value), and the container adds one special-item force value.
 * ConsumableItemsConfigurationClass owns the item list and finds an item by id. When
 * Main.s_prizesInformations is loaded, reading Prize takes the price from that JSON store data and
 * stores it over the serialized price.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

[Serializable]
public class ConsumableItemEffect
{

	#region SerializedFields
	
	[SerializeField]
	private ConsumableItemEffectType m_type;
	[SerializeField]
	private Operand m_operand;
	[SerializeField]
	private float m_value;
	
	#endregion


	#region Properties

	public ConsumableItemEffectType Type
	{
		get { return m_type; }
	}

	public Operand Operand
	{
		get { return m_operand; }
	}

	public float Value
	{
		get { return m_value; }
	}

	#endregion

}

[Serializable]
public class ConsumableItemConf
{

	#region SerializedFields
	
	[SerializeField]
	private ConsumableItemId m_itemId;
	[SerializeField]
	private int m_prize;
	[SerializeField]
	private List<ConsumableItemEffect> m_effects = new List<ConsumableItemEffect>();
	
	#endregion
	
    
	#region Properties
    
	public ConsumableItemId ItemID
	{
		get { return m_itemId; }
	}

	public List<ConsumableItemEffect> Effects
	{
		get { return m_effects; }
	}


    public int Prize
    {
        get { return getPrize(); }
    }

    /// <summary>
    /// Walks store.secondary_store entries by index until one has no name. Each entry whose name
    /// equals the item id's enum name writes its price amount into m_prize, so the last match wins.
    /// For example, if entries 0 and 3 both match, entry 3's price is kept. When the JSON is null
    /// or nothing matches, the last stored price is returned. Because the value is written to the
    /// field, it stays even if the JSON is later cleared.
    /// </summary>
    int getPrize()
    {
        if (Main.s_prizesInformations != null)
        {
            SimpleJSON.JSONNode _allStores = Main.s_prizesInformations["store"]["secondary_store"];

            int _storeIndex = 0;
            while (_allStores[_storeIndex]["name"] != null)
            {

                if (_allStores[_storeIndex]["name"].Value == m_itemId.ToString())
                {
                    m_prize = _allStores[_storeIndex]["price"]["amount"].AsInt;
                }

                _storeIndex++;
            }
        }

        return m_prize;
    }
	#endregion
}

[Serializable]
public class SpecialItemConf
{

    #region SerializedFields

    [SerializeField]
    private float m_inflatedDuckForce;

    #endregion

    #region Properties

    public float InflatedDuckForce
    {
        get { return m_inflatedDuckForce; }
    }

    #endregion

}

/// <summary>
/// Defines all effects of all items.
/// </summary>
[Serializable]
public class ConsumableItemsConfigurationClass {
    #region SerializedFields

    [SerializeField]
    private SpecialItemConf m_specialConf;
    [SerializeField]
    private List<ConsumableItemConf> m_consumableItems = new List<ConsumableItemConf>();

    #endregion


    #region Properties

    public List<ConsumableItemConf> ConsumableItems
    {
        get { return m_consumableItems; }
    }

    public SpecialItemConf SpecialConf
    {
        get { return m_specialConf; }
    }

    #endregion

	#region OtherMethods
	
	/// <summary>
	/// Linear search that returns the first entry with the given id. When no entry matches, it logs
	/// an error and returns null, so callers must check for null.
	/// </summary>
	public ConsumableItemConf GetConsumableItemConf( ConsumableItemId p_consumableItemId )
	{
	 	foreach(ConsumableItemConf itemConf in m_consumableItems)
		{
		  	if(itemConf.ItemID == p_consumableItemId)
			{
			   	return itemConf;
			}
		}
		FDebug.LogError( "Item not found: " + p_consumableItemId );
		return null;
	}

	#endregion
}
