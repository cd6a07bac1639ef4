/*
 * Shows a skill's sprite above an acting fighter's head, can spawn a particle effect at the
 * fighter's feet, and turns the icon toward the main camera every frame. Initialize must run
 * first. It sets the sprite, parents the icon to the head, spawns the particles and picks how
 * removal happens: on the action's finish event when timeToRemove is zero, otherwise after that
 * many seconds. Removal destroys the particles and the icon together.
 */
using UnityEngine;
using System.Collections;

public class ActionWorldIcon : MonoBehaviour 
{
	public SpriteRenderer icon;
	public ParticleSystem actionParticles;
	public float timeToRemove;
	public float yOffset = 0.5f;
	public float scale = 0.5f;

	Transform cameraTransform;
	ParticleSystem instancedParticles;
	ActionController action;

	public void Initialize(SkillScriptableObject _skill, ActionController _action)
	{
		SetIcon(_skill.spriteIcon);
		Place(_action.Executer);
		Effects(_action.Executer);

		action = _action;
		// Zero ties the icon's life to the action; any other value uses a fixed timer instead.
		if(timeToRemove == 0)
		{
			action.OnActionFinishes += HandleOnSkillFinishes;
		}
		else
		{
			StartCoroutine(DelayedDisabled(timeToRemove));
		}

		cameraTransform = Camera.main.transform;	

		transform.localScale = Vector3.one*scale;
	}

	void Place(AbstractFighter _fighter)
	{
		transform.SetParent(_fighter.GetHead(), false);
		transform.localPosition = Vector3.zero;
		// The offset is added in world space after the local position is zeroed, so it always
		// points world-up whatever the head's rotation.
		transform.position +=  Vector3.up *yOffset;
	}

	void SetIcon(Sprite _newIcon)
	{
		icon.sprite = _newIcon;
	}

	void Effects(AbstractFighter _fighter)
	{

		Vector3 effectsPosition = _fighter.MyTransform.position;

		if(actionParticles != null)
		{
			instancedParticles = Instantiate(actionParticles, effectsPosition, Quaternion.identity) as ParticleSystem;
			instancedParticles.transform.parent = _fighter.MyTransform;
			instancedParticles.transform.forward = Vector3.up;
		}
	}


	
	IEnumerator DelayedDisabled(float _delay)
	{
		yield return new WaitForSeconds(_delay);
		HandleOnSkillFinishes(action);
	}

	void HandleOnSkillFinishes(ActionController _action)
	{
		_action.OnActionFinishes -= HandleOnSkillFinishes;

		if(instancedParticles != null)
		{
			Destroy(instancedParticles.gameObject);
		}

		Destroy(gameObject);
	}

	void Update()
	{
		// Facing the reverse of the camera's forward keeps the sprite turned toward the viewer;
		// cameraTransform is set only in Initialize.
		base.transform.forward = -cameraTransform.forward;
	}
}
