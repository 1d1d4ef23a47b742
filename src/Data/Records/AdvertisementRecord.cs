/*
 * Serialized row describing one advertisement entry: its platform, ad type, placement, id string
 * and size. All fields are set through serialization and are read-only from code.
 */
using ColorSpin.Advertisement;
using ValviLix.UnityDatabase.Records;
using System;
using UnityEngine;

namespace Data.Records
{
	[Serializable]
	public sealed class AdvertisementRecord : BaseRecord
	{
		[SerializeField]
		private RuntimePlatform runtimePlatform;

		[SerializeField]
		private AdvertisementTypes advertisementType;

		[SerializeField]
		private AdvertisementPlaces advertisementPlace;

		[SerializeField]
		private string adsId;

		/// <summary>
		/// The size is held as a Vector2, and this class fixes no units for it.
		/// </summary>
		[SerializeField]
		private Vector2 adSize;

		public RuntimePlatform RuntimePlatform
		{
			get
			{
				return this.runtimePlatform;
			}
		}
		public Vector2 AdSize
		{
			get
			{
				return this.adSize;
			}
		}

		public AdvertisementTypes AdvertisementType
		{
			get
			{
				return this.advertisementType;
			}
		}

		public AdvertisementPlaces AdvertisementPlace
		{
			get
			{
				return this.advertisementPlace;
			}
		}

		public string AdsId
		{
			get
			{
				return this.adsId;
			}
		}
	}
}
