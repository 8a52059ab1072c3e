/*
 * Holds an Inspector-assigned array of marketplace items; no logic here.
 */
using UnityEngine;

public class ValidMarketplaceItems : MonoBehaviour
{
	public EMarketplaceItem [] m_validItemsArray;
}
