/*
 * Coin pickup that grants no power-up; its level chooses the coin's material.
 */
using UnityEngine;

public class Gold : Bonus
{
    public Material YellowMaterial;
    public Material RedMaterial;
    public Material BlueMaterial;
	public Gold()
	{
		
	}

    public int SequenceId { get; set; }

   

    public override void Init()
    {
        Init(0);
    }

    public void Init(int level)
    {
        
        base.Init(level);
        Type = PowerUpType.None;

        // Expects a child at Model/TriangleCoin. Levels 0 and 1 are yellow, 2 is red, 3 is blue,
        // and any other level leaves the material unchanged.
        Transform model = transform.FindChild("Model/TriangleCoin");

        switch (level)
        {
            case 0:
            case 1:
                model.renderer.material = YellowMaterial;
                break;
            case 2:
                model.renderer.material = RedMaterial;
                break;
            case 3:
                model.renderer.material = BlueMaterial;
                break;
        }

    }
}
