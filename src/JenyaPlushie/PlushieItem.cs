/*
 * Runs each plushie in play: it keeps a face material on the head, squashes the model when
 * squeezed and lets it spring back, plays sounds on all clients, and can explode after rapid
 * squeezing. randomFace is the single path that picks and applies faces; Start, the panic check in
 * Update and ItemActivate all go through it, and the chosen index is what gets saved. Squeeze
 * sounds go through a server RPC that fans out to every client.
 */
using Unity.Netcode;
using UnityEngine;


namespace JenyaPlushie
{
    class PlushieItem : GrabbableObject
    {
        private AudioSource asource;

        /// <summary>
        /// True while a player holds the plushie; chooses between the squash scale and the fixed
        /// 1.35 ground scale.
        /// </summary>
        private bool use_def_scale = false;

        private int squishcount = 0;
        /// <summary>
        /// Time before which the next squeeze still counts toward squishcount; every squeeze pushes
        /// it forward.
        /// </summary>
        private float squishrelief = 0f;

        private Transform head;
        private Renderer headRenderer;

        /// <summary>
        /// Face index in use, 0 to 2 for normal faces or 5 for the frightened one; also the value
        /// saved with the item.
        /// </summary>
        private int lastRandomFace = -1;
        private int spawnFace = -1;
        bool PanicModeTracker = false;

        Vector3 squeezescale = new Vector3(1f, 1f, 1f);

        bool overwhelmed = false;

        public override int GetItemDataToSave()
        {
            Plugin.instance.ManualLog($"Saving face data for plushie, saving face: {lastRandomFace}");
            return lastRandomFace;
        }

        public override void LoadItemSaveData(int saveData)
        {
            Plugin.instance.ManualLog($"Loading face data for plushie, saved face: {saveData}");
            spawnFace = saveData;
        }

        private void randomFace(int setface = -1)
        {
            // Range 0 to 2.99 floored gives 0, 1 or 2 with near-equal odds, never 3.
            int face = Mathf.FloorToInt(UnityEngine.Random.Range(0f, 2.99f));

            if (Plugin.PanicMode)
                setface = 5;

            if (setface == -1)
            {
                // Rerolls until the face differs from the current one, so each squeeze visibly
                // changes the expression.
                while (face == lastRandomFace)
                {
                    face = Mathf.FloorToInt(UnityEngine.Random.Range(0f, 2.99f));
                }
            }
            else
            {
                face = setface;
            }
            lastRandomFace = face;

            Plugin.instance.ManualLog($"New face expression choosen: {face}");

            // Any index other than 1, 2 or 5, such as 0, falls back to the first face.
            Material mat = face switch
            {
                1 => Plugin.Face2Mat,
                2 => Plugin.Face3Mat,
                5 => Plugin.FaceFearMat,
                _ => Plugin.Face1Mat
            };

            Plugin.instance.ManualLog("Applying choosen expression...");
            headRenderer.material = mat;
        }

        public override void Start()
        {
            base.Start();

            // These write to the item asset shared from Plugin.Awake, so every plushie gets the
            // same values.
            itemProperties.restingRotation.y = -90f;
            itemProperties.canBeInspected = true;
            itemProperties.saveItemVariable = true;
            scrapPersistedThroughRounds = true;
            itemProperties.allowDroppingAheadOfPlayer = true;

            Plugin.instance.ManualLog("Jenya plushie spawned, getting AudioSource...");
            asource = GetComponent<AudioSource>();

            Plugin.instance.ManualLog("Getting head and head Renderer...");
            head = gameObject.transform.Find("jenyaPlushie/head");
            headRenderer = head.GetComponent<Renderer>();

            Plugin.instance.ManualLog($"Setting new face with spawnFace: {spawnFace}");
            // spawnFace is -1 unless LoadItemSaveData stored a saved face, which is then restored
            // instead of a random one; panic mode overrides both.
            randomFace(spawnFace);
        }


        public override void Update()
        {
            base.Update();

            // Acts only on the frame the flag changes: entering panic sets the frightened face,
            // leaving it picks a new random one.
            if (Plugin.PanicMode != PanicModeTracker)
            {
                if (Plugin.PanicMode)
                    randomFace(5);
                else
                    randomFace();
            }
            PanicModeTracker = Plugin.PanicMode;

            // The offsets sit on the item asset that all plushies share, so only a held one sets
            // them.
            if (playerHeldBy != null && playerHeldBy.IsInspectingItem) 
            {
                itemProperties.rotationOffset.x = 66.508f;
                itemProperties.positionOffset.y = 0.1f;
            }
            else if (playerHeldBy != null)
            {
                itemProperties.rotationOffset.x = 23.394f;
                itemProperties.positionOffset.y = 0.0372f;
            }

            // Dropping clears the held state that GrabItem set, returning the model to its ground
            // scale.
            if (use_def_scale && playerHeldBy == null)
                use_def_scale = false;

            useCooldown = Plugin.AnnoyingFactor.Value;

            // Each frame closes 5.5% of the x gap and 7.3% of the y gap to 1, so after a squeeze
            // to 1.65 the x value is about 1.614 one frame later; z is never changed.
            squeezescale.x = Mathf.Lerp(squeezescale.x, 1f, 0.055f);
            squeezescale.y = Mathf.Lerp(squeezescale.y, 1f, 0.073f);

            if (use_def_scale)
                transform.localScale = squeezescale;
            else
                transform.localScale = new Vector3(1.35f, 1.35f, 1.35f);
        }

        public override void SetControlTipsForItem()
        {
            if (Plugin.AllowBitchToBeAnnoying.Value)
                Plugin.JplushieToolTips[2] = "Squeeze plushie : [LMB]";
            else
                Plugin.JplushieToolTips[2] = "";

            HUDManager.Instance.ChangeControlTipMultiple(Plugin.JplushieToolTips, false, itemProperties);
        }


        public override void GrabItem()
        {
            use_def_scale = true;
        }

        public override void ReactToSellingItemOnCounter()
        {
            Plugin.instance.ManualLog("J got selled, damn...");
            PlaySellFXServerRpc();
            // Set directly rather than through randomFace, so lastRandomFace and the saved value
            // stay as they were.
            headRenderer.material = Plugin.FaceFearMat;
        }

        public override void ItemActivate(bool used, bool buttonDown = true)
        {
            if (buttonDown && Plugin.AllowBitchToBeAnnoying.Value)
            {
                Plugin.instance.ManualLog($"Squeeze! Stress meter: {squishcount}");
                PlaySquishFXServerRpc();

                if (Plugin.FaceChange.Value)
                    randomFace();

                squeezescale.x = 1.65f;
                squeezescale.y = 0.65f;

                // Sound, face and squash already happened; these returns only skip explosion
                // counting, which is off outside a round, on the ship unless allowed, when
                // disabled, and during panic.
                if (StartOfRound.Instance == null || (StartOfRound.Instance.inShipPhase && !Plugin.allowexplodeonship.Value))
                    return;

                if (!Plugin.allowexplode.Value)
                    return;

                if (Plugin.PanicMode)
                    return;

                // A gap longer than reliefcooldown starts the count over; with defaults, 18
                // squeezes each within 0.55 seconds of the previous one cause an explosion.
                if (Time.time > squishrelief)
                    squishcount = 0;

                squishcount++;
                squishrelief = Time.time + Plugin.reliefcooldown.Value;

                // The warning fires a few squeezes early, at 15 for a max of 18 and at 1 for a max
                // of 2; the overwhelmed flag limits it to once until an explosion clears it.
                if (StartOfRound.Instance.connectedPlayersAmount == 0 && Plugin.OverWhelmWarning.Value && squishcount == (Plugin.squeezemax.Value - Mathf.Min(Plugin.squeezemax.Value - 1 , 3)) && !overwhelmed)
                {
                    overwhelmed = true;
                    HUDManager.Instance.DisplayTip("SQUEEZE WARNING!!!", "Jenya seems to be overexcited by squeezing!\nLet it rest a bit!", isWarning: false, false, "J_PREEXPLO");
                }
        
                if (squishcount >= Plugin.squeezemax.Value)
                {
                    squishcount = 0;
                    overwhelmed = false;

                    Plugin.instance.ManualLog("KA-BOOM!");
                    // Explodes at the holder's position after the counter and warning flag were
                    // reset, so counting starts again from zero.
                    Landmine.SpawnExplosion(playerHeldBy.transform.position, true, 1.5f, 7f, 20, 5f, null, true);
                }
            }
        }


        /// <summary>
        /// RequireOwnership false lets any client ask the server, which relays the sound to every
        /// client and registers a noise at the plushie's position.
        /// </summary>
        [ServerRpc(RequireOwnership = false)]
        private void PlaySquishFXServerRpc()
        {
            Plugin.instance.ManualLog("Calling server Rpc to play squeeze audio");
            PlaySquishFXClientRpc();
             
            if (RoundManager.Instance != null)
            {
                RoundManager.Instance.PlayAudibleNoise(transform.position, 19.5f, 1f, 0, isInShipRoom, 0);
            }
        }

        [ServerRpc(RequireOwnership = false)]
        private void PlaySellFXServerRpc()
        {
            Plugin.instance.ManualLog("Calling server Rpc to play sell audio");
            PlaySellFXClientRpc();
        }

        [ClientRpc]
        private void PlaySquishFXClientRpc()
        {
            if (asource != null && Plugin.SquishFX != null)
            {
                Plugin.instance.ManualLog("Playing squeeze FX on our client side");
                asource.PlayOneShot(Plugin.SquishFX);
            }
        }

        [ClientRpc]
        private void PlaySellFXClientRpc()
        {
            if (asource != null && Plugin.SquishFX != null)
            {
                Plugin.instance.ManualLog("Playing sell FX on our client side");
                asource.PlayOneShot(Plugin.SellFX, 1f);
            }
        }

    }
}
