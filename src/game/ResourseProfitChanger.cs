/*
 * Passes bonus income for the Resourse sprite to CLevelController, either as a flat count or as a
 * percentage.
 */
using UnityEngine;

namespace game
{
    public class ResourseProfitChanger: MonoBehaviour
    {
        public Sprite Resourse;

        public void AddBonusIncomeResource(int count)
        {
            CLevelController.Instance.AddBonusIncomeResource(Resourse, 
                count);
        }

        public void AddBonusIncomePercent(int persent)
        {
            CLevelController.Instance.AddBonusIncomeResourcePercent(Resourse, persent);
        }
    }
}
