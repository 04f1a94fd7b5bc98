/*
 * A pearl pickup with optional Sonar and Photo children that callers can show. Both are looked up
 * once per pooled object and hidden again on each reuse.
 */
using UnityEngine;

public class PickupPearl : Pickup 
{
	GameObject sonarObj;
	bool hasSonar;

	GameObject photoObj;
	bool hasPhoto;

	public override void PoolInitialise()
	{
		sonarObj = Helper.FindInChildren(gameObject, "Sonar");
		hasSonar = sonarObj != null;

		photoObj = Helper.FindInChildren(gameObject, "Photo");
		hasPhoto = photoObj != null;
	}

	public override void PoolActivate()
	{
		base.PoolActivate();
		SetSonarActive(false);
		// Passing null also clears any photo material left from a previous use, since the material
		// is assigned even when hiding.
		SetPhotoActive(false, null);
	}

	public void SetSonarActive(bool active)
	{
		if (hasSonar)
		{
			if (sonarObj.activeSelf != active)
			{
				sonarObj.SetActive(active);
			}
		}
	}

	public void SetPhotoActive(bool active, Material photoMaterial)
	{
		if (hasPhoto)
		{
			if (photoObj.activeSelf != active)
			{
				photoObj.SetActive(active);
			}

			MeshRenderer mr = photoObj.GetComponent<MeshRenderer>();
			if (mr != null)
			{
				mr.material = photoMaterial;
			}
		}
	}

	public override PickupType GetPickupType()
	{
		return PickupType.Pearl;
	}
}
