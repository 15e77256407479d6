/*
 * Stores task templates and, per QuestType, the formulas that TaskData.Generate evaluates to build
 * an order. Generate looks up a CategorySettings entry by Category, so every category in use needs
 * one, and the Expression defaults form a working setup. Lookups by category filter the stored
 * entries, casting each one to TaskData.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Mimenia.SDK.Quests;

public class TaskDatabase : Database
{
	[Serializable]
	public class CategorySettings
	{
		/// <summary>
		/// Generate takes the first entry in Settings whose Category matches, so a later duplicate
		/// is never reached.
		/// </summary>
		public QuestType Category;

		[ExpressionArgument("R", 1.0, "Фиксированная для данного заказа случайная величина.")]
		[ExpressionArgument("L", 1.0, "Уровень игрока")]
		public Expression TaskPrice = new Expression("50 + 25*(R*3+L^1.3)");

		[ExpressionArgument("R", 1.0, "Фиксированная для данного заказа случайная величина.")]
		[ExpressionArgument("L", 1.0, "Уровень игрока")]
		public Expression TaskSize = new Expression("3 + 0.5*(L^0.5)");

		[ExpressionArgument("L", 1.0, "Уровень игрока")]
		[ExpressionArgument("R", 1.0, "Фиксированная для данного заказа случайная величина.")]
		public Expression TaskPositionsMax = new Expression("4");

		[ExpressionArgument("PF", 100.0, "Ориентировачная стоимость всего заказа")]
		[ExpressionArgument("E", 10.0, "Опыт текущего товара")]
		[ExpressionArgument("l", 1.0, "Уровень товара")]
		[ExpressionArgument("R", 1.0, "Фиксированная для данного заказа случайная величина.")]
		[ExpressionArgument("L", 1.0, "Уровень игрока")]
		[ExpressionArgument("S", 1.0, "Место, занимаемое данным товаром в заказе")]
		[ExpressionArgument("SF", 4.0, "Общее количество места в заказе")]
		[ExpressionArgument("P", 10.0, "Цена текущего товара")]
		public Expression TaskItemCount = new Expression("PF * S / (SF * P)");

		[ExpressionArgument("C", 1.0, "Количество данного товара на складе")]
		[ExpressionArgument("W", 1.0, "Вес товара")]
		[Tooltip("Общая формула для расчета веса товара при выборе случаного из списка. Её задание может вызывать подтормаживания.")]
		[ExpressionArgument("l", 1.0, "Уровень товара")]
		public Expression TaskWeightFormula = new Expression(string.Empty);


		[ExpressionArgument("L", 1.0, "Уровень игрока")]
		[ExpressionArgument("E", 10.0, "Опыт текущего товара")]
		[ExpressionArgument("l", 1.0, "Уровень товара")]
		[ExpressionArgument("P", 10.0, "Цена текущего товара")]
		[ExpressionArgument("C", 1.0, "Количество текущих товаров")]
		public Expression PriceFormula = new Expression("P * C");
		
		[ExpressionArgument("C", 1.0, "Количество текущих товаров")]
		[ExpressionArgument("l", 1.0, "Уровень товара")]
		[ExpressionArgument("L", 1.0, "Уровень игрока")]
		[ExpressionArgument("P", 10.0, "Цена текущего товара")]
		[ExpressionArgument("E", 10.0, "Опыт текущего товара")]
		public Expression ExpFormula = new Expression("E * C");

		[ExpressionArgument("P", 65.0, "Общая цена заказа.")]
		[ExpressionArgument("PF", 75.0, "Расчетная цена заказа.")]
		[ExpressionArgument("L", 1.0, "Уровень игрока")]
		[ExpressionArgument("R", 1.0, "Фиксированная для данного заказа случайная величина.")]
		public Expression ItemDropProbability = new Expression("0.25 + R*0.25");


		[ExpressionArgument("L", 1.0, "Уровень игрока")]
		[ExpressionArgument("R", 1.0, "Фиксированная для данного заказа случайная величина.")]
		public Expression RewardSize = new Expression("2 + R * 2");

		[ExpressionArgument("L", 1.0, "Уровень игрока")]
		[ExpressionArgument("R", 1.0, "Фиксированная для данного заказа случайная величина.")]
		public Expression RewardPositionsMax = new Expression("1");

		[ExpressionArgument("E", 10.0, "Опыт текущего товара")]
		[ExpressionArgument("P", 10.0, "Цена текущего товара")]
		[ExpressionArgument("PF", 100.0, "Ориентировачная стоимость всего заказа")]
		[ExpressionArgument("R", 1.0, "Фиксированная для данного заказа случайная величина.")]
		[ExpressionArgument("l", 1.0, "Уровень товара")]
		[ExpressionArgument("S", 1.0, "Место, занимаемое данным товаром в заказе")]
		[ExpressionArgument("L", 1.0, "Уровень игрока")]
		[ExpressionArgument("SF", 4.0, "Общее количество места в заказе")]
		public Expression RewardItemCount = new Expression("1");

		[ExpressionArgument("W", 1.0, "Вес товара")]
		[ExpressionArgument("l", 1.0, "Уровень товара")]
		[ExpressionArgument("C", 1.0, "Количество данного товара на складе")]
		[Tooltip("Общая формула для расчета веса товара при выборе случаного из списка. Её задание может вызывать подтормаживания.")]
		public Expression RewardWeightFormula = new Expression(string.Empty);
		
	}

	public List<CategorySettings> Settings = new List<CategorySettings>();

	public TaskData this[Int32 id]
	{
		// Casts whatever the base indexer returns to TaskData.
		get { return (TaskData) base[id]; }
	}

	public List<DatabaseEntry> GetByCategory(QuestType cat)
	{
		// Throws if any entry is not a TaskData, since each one is cast.
		return this.entries.FindAll(e => ((TaskData) e).Category == cat);
	}

	public List<DatabaseEntry> GetByCategory(params QuestType[] cat)
	{
		// Matches any of the given categories; an empty array yields an empty list.
		return this.entries.FindAll(e => cat.Contains(((TaskData)e).Category));
	}

	public static GeneratorDatabase instance
	{
		get { return null; }
	}

	public override string GetCategory(Byte _index)
	{
		// Casts the byte to QuestType and returns its member name, or the number when no member
		// matches.
		return ((QuestType) _index).ToString();
	}
}
