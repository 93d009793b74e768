/*
 * Avatar looks with explicit values; Undef is -1, so real choices run from 0 (MageMale) to 4
 * (Slug).
 */
using Core;
using ElriVex;
using ElriVex.Component;
using Gen;
using UnityEngine;

namespace ElriVex.Controller.Avatar
{
	public enum AvatarAppearType
	{
		Undef = -1,
		MageMale = 0,
		MageFemale = 1,
		AssasinMale = 2,
		AssasinFemale = 3,
		Slug = 4
	}
}
