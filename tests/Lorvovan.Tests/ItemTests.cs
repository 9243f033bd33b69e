using System;
using System.IO;
using System.Threading.Tasks;
using LanneBex.Global;
using LanneBex.Item;
using LanneBex.Manager;
using UnityEngine;
using Xunit;

namespace Lorvovan.Tests
{
    /// <summary>
    /// Battle items: the battle's item effect manager with the item table loaded.
    /// </summary>
    [Collection("Engine")]
    public class ItemTests : IDisposable
    {
        readonly string dataFolder = Path.Combine(Path.GetTempPath(), "lorvovan-item-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            EngineHost.Reset();
            Directory.Delete(dataFolder, true);
        }

        // Cleanse passes each debuff held once to its removal and returns, also when that removal
        // leaves it in place: TeamKill (an attack debuff) and a defense debuff (built here; the
        // table has none); a control debuff (Demon) is removed.
        [Fact]
        public void CleanseReturnsWithTeamKillOrADefenseDebuffActive()
        {
            Directory.CreateDirectory(dataFolder);
            StateTests.StartApp(dataFolder);
            Assert.True(TestScene.RunUntil(() => ItemManager.Instance.GetCount() > 0));
            StateTests.ClearSingleton(typeof(GlobalBattle));
            new GameObject("Global Battle").AddComponent<GlobalBattle>();
            ItemEffectManager effect = new GameObject("Item Effect").AddComponent<ItemEffectManager>();
            effect.removeDebuffAction = () => { };
            ItemStatus cleanse = ItemManager.Instance.GetItem(Item_Number.ItemNum_Cleanse);
            Func<bool> cleansed = () =>
            {
                Task<bool> use = Task.Run(() => effect.ProcessInstantly(cleanse));
                return use.Wait(5000) && use.Result;
            };

            effect.ProcessEnermyAttack(ItemManager.Instance.GetItem(Item_Number.ItemNum_TeamKill));
            Assert.Equal((uint)Item_Number.ItemNum_TeamKill, effect.GetApplyDebuffItem().ItemNum);
            Assert.True(cleansed());
            EngineHost.Advance(6f); // TeamKill's time runs out

            effect.ApplyControlItem(ItemManager.Instance.GetItem(Item_Number.ItemNum_Demon));
            Assert.Equal((uint)Item_Number.ItemNum_Demon, effect.GetApplyDebuffItem().ItemNum);
            Assert.True(cleansed());
            Assert.Null(effect.GetApplyDebuffItem());

            effect.ApplyWaterBomb(new ItemStatus { ItemNum = 1, effectType = EffectType.Effect_Defense, DurationTime = 3, itemEffect = { DisabledAttack = true } });
            Assert.True(cleansed());
        }
    }
}
