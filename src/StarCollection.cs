/*
 * A collectible star. The first collision with an object tagged Player sends amount through the
 * sender's effect, spawns a separate copy of the particles at the star, plays a sound and destroys
 * the star 0.1 s later.
 */
using Assets.Core.HyperEngine.Scripts.UnityObjects;
using Assets.Game.Scripts.Data;
using UnityEngine;

public class StarCollection : HyperBehaviour<JumpPoleConfig>
{
    [SerializeField] ParticleSystem particlesOnCollection;
    [SerializeField] AtoBSender _sender;
    [SerializeField] AudioSource _audioSource;
    [SerializeField] int amount = 1;
    private bool _didCollect;
    void Start()
    {

    }
    private void OnCollisionEnter(Collision collision)
    {
        // _didCollect blocks repeat payouts from collisions during the 0.1 s before destruction.
        if (collision.collider.tag != "Player" || _didCollect) return;

        _sender.Count = amount;
        _sender.StartFx();
        if (particlesOnCollection != null)
        {
            // A separate instance lets the particles outlive the star.
            var parts = Instantiate(particlesOnCollection.gameObject).GetComponent<ParticleSystem>();
            parts.transform.position = transform.position;
        }
        _audioSource.Play();
        _didCollect = true;
        Destroy(gameObject, 0.1f);
    }
    protected override void OnHyperDestroy()
    {

    }

    protected override void OnHyperAwake()
    {

    }
}
