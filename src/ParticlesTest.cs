/*
 * Polls the keyboard every frame and, on certain key presses, plays HUD resource particles, gives
 * items to the current player, or wipes saved prefs and reloads the first scene. The total field
 * feeds both particle calls, so each press animates from the previous total to a higher one.
 */
using UnityEngine;
using Mimenia.SDK;
using Mimenia.SDK.Items;
using Items = Mimenia.SDK.Items;

public class ParticlesTest : MonoBehaviour
{  
    [Id(typeof(ItemDatabase))]
    public int id;

    /// <summary>
    /// Starts at 0 and grows by amount on each Alpha3 or Alpha4 press.
    /// </summary>
    private int total;
    public int amount = 15;

    void Update()
    {   
        if(Input.GetKeyDown(KeyCode.Alpha3))
        { 
            // Arguments evaluate left to right, so the old total is passed before total is raised;
            // with total 0 and amount 15 the call gets 0 and 15, and total becomes 15.
            HUD.instance.SetupResourceParticles(id,transform.position, total, total += amount); 
        }

         if(Input.GetKeyDown(KeyCode.Alpha4))
        { 
            HUD.instance.SetupResourceParticlesToWorldPoint(id,transform.position, total, total += amount); 
        }

        if(Input.GetKeyDown(KeyCode.Alpha5))
        {
            Player.Current.Items.AddItem(id, amount, gameObject, Items.ProcessMethod.Alert, Items.DisplayType.Normal);
        }

        if(Input.GetKeyDown(KeyCode.Alpha6))
        {
            Player.Current.Items.AddItem(1, 100000, gameObject, Items.ProcessMethod.Instant, Items.DisplayType.Normal);
            Player.Current.Items.AddItem(40, 100, gameObject, Items.ProcessMethod.Instant, Items.DisplayType.Normal);
            Player.Current.Items.AddItem(41, 100, gameObject, Items.ProcessMethod.Instant, Items.DisplayType.Normal);
            Player.Current.Items.AddItem(42, 100, gameObject, Items.ProcessMethod.Instant, Items.DisplayType.Normal);
            Player.Current.Items.AddItem(43, 100, gameObject, Items.ProcessMethod.Instant, Items.DisplayType.Normal);
            Player.Current.Items.AddItem(12, 100, gameObject, Items.ProcessMethod.Instant, Items.DisplayType.Normal);
            Player.Current.Items.AddItem(13, 100, gameObject, Items.ProcessMethod.Instant, Items.DisplayType.Normal);
        }

        if(Input.GetKeyDown(KeyCode.Alpha0))
        {
            // Clears all stored PlayerPrefs before reloading scene index 0, so the scene starts
            // again without saved state.
            PlayerPrefs.DeleteAll();
            Application.LoadLevel(0); 
        }

        if(Input.GetKeyDown(KeyCode.U))
        {            
            // Gives 5 of every entry in the item database.
            for(int i = 0; i < DataManager.items.count; i++)
            {
                Player.Current.Items.AddItem(DataManager.items.entries[i].id, 5, gameObject, Items.ProcessMethod.Instant, Items.DisplayType.Normal);
            }            
        }
    }
}
