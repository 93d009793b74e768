/*
 * Shop item categories, implicitly numbered from SALE_SET as 0 to ARTIFACT as 4.
 */
using UnityEngine;

namespace ElriVex.Controller
{
	public enum ShopItemType {
		SALE_SET,
		COMMON,
		DONATE,
		UPGRADE,
		ARTIFACT,
	}
}
