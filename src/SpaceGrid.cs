/*
 * A uniform grid over a fixed rectangle that buckets models by position for neighbourhood queries.
 * Each cell holds the head of an intrusive doubly linked list threaded through the models'
 * ModelInGridData. AddModel puts a model at the head of cell 0, UpdateModelPosition unlinks it and
 * relinks it at the head of its current cell, and RemoveModel unlinks it. A model must be added
 * before it is updated or removed. FindAllModelsCloseToPos walks the 3×3 block of cells around a
 * point.
 */
using System;
using System.Collections.Generic;

public class SpaceGrid<TModel> where TModel : Model
{
	protected FixedPoint m_fGridSize;

	protected FixedPoint m_fMinX;
	protected FixedPoint m_fMaxX;
	protected FixedPoint m_fMinY;
	protected FixedPoint m_fMaxY;

	protected int m_nIndexMinX;
	protected int m_nIndexMaxX;
	protected int m_nIndexMinY;
	protected int m_nIndexMaxY;

	protected int m_nIndexInRowCount;

	protected Model[] m_allModelsGrid;

	public SpaceGrid(FixedPoint fMinX, FixedPoint fMaxX, FixedPoint fMinY, FixedPoint fMaxY, FixedPoint fGridSize)
	{
		m_fGridSize = fGridSize;

		m_fMinX = fMinX;
		m_fMaxX = fMaxX;
		m_fMinY = fMinY;
		m_fMaxY = fMaxY;

		// Cell indexes are world coordinates divided by cell size and rounded. With bounds -10..10
		// and size 5, indexes run -2..2, giving 5 cells per row.
		m_nIndexMinX = MathFixed.RoundToInt(m_fMinX / m_fGridSize);
		m_nIndexMaxX = MathFixed.RoundToInt(m_fMaxX / m_fGridSize);
		m_nIndexMinY = MathFixed.RoundToInt(m_fMinY / m_fGridSize);
		m_nIndexMaxY = MathFixed.RoundToInt(m_fMaxY / m_fGridSize);

		m_nIndexInRowCount = (m_nIndexMaxX - m_nIndexMinX + 1);
		int nTotalIndexCount = m_nIndexInRowCount * (m_nIndexMaxY - m_nIndexMinY + 1);

		m_allModelsGrid = new Model[nTotalIndexCount];
	}

	public void UpdateModelPosition(TModel model)
	{
		// Positions are clamped into the edge cells and shifted to zero-based indexes. With
		// minimum index -2 and size 5, x = 7 gives round(1.4) = 1, then 1 - (-2) = 3.
		int nNewIndexX = Math.Min(Math.Max(m_nIndexMinX, MathFixed.RoundToInt(model.Position.x / m_fGridSize)), m_nIndexMaxX) - m_nIndexMinX;
		int nNewIndexY = Math.Min(Math.Max(m_nIndexMinY, MathFixed.RoundToInt(model.Position.y / m_fGridSize)), m_nIndexMaxY) - m_nIndexMinY;

		int nNewIndex = nNewIndexY * m_nIndexInRowCount + nNewIndexX;

		SpaceGrid<Model>.ModelInGridData inGridData = model.InGridData;

		// A model that stays in its cell is left untouched, so a per-frame update costs nothing
		// while it does not change cells.
		if (inGridData.m_nOldIndex == nNewIndex)
		{
			return;
		}

		// A model with no predecessor is its cell's head, so the cell must point to its successor
		// instead.
		if (null == inGridData.m_prevModel)
		{
			m_allModelsGrid[inGridData.m_nOldIndex] = inGridData.m_nextModel;
			if (null != inGridData.m_nextModel)
			{
				inGridData.m_nextModel.InGridData.m_prevModel = null;
			}
		}
		else
		{
			inGridData.m_prevModel.InGridData.m_nextModel = inGridData.m_nextModel;
			if (null != inGridData.m_nextModel)
			{
				inGridData.m_nextModel.InGridData.m_prevModel = inGridData.m_prevModel;
			}
		}

		inGridData.m_nOldIndex = nNewIndex;
		inGridData.m_nextModel = m_allModelsGrid[nNewIndex];

		if (null != m_allModelsGrid[nNewIndex])
		{
			m_allModelsGrid[nNewIndex].InGridData.m_prevModel = model;
		}

		inGridData.m_prevModel = null;
		m_allModelsGrid[nNewIndex] = model;
	}

	public void AddModel(TModel model)
	{
		// Every new model starts in cell 0 with fresh link data; its first UpdateModelPosition
		// moves it to the right cell.
		model.InGridData = new SpaceGrid<Model>.ModelInGridData();

		model.InGridData.m_nOldIndex = 0;
		model.InGridData.m_nextModel = m_allModelsGrid[0];

		if (null != m_allModelsGrid[0])
		{
			m_allModelsGrid[0].InGridData.m_prevModel = model;
		}

		model.InGridData.m_prevModel = null;
		m_allModelsGrid[0] = model;
	}

	public void RemoveModel(TModel model)
	{
		SpaceGrid<Model>.ModelInGridData modelInGridData = model.InGridData;

		if (null == modelInGridData.m_prevModel)
		{
			m_allModelsGrid[modelInGridData.m_nOldIndex] = modelInGridData.m_nextModel;
			if (null != modelInGridData.m_nextModel)
			{
				modelInGridData.m_nextModel.InGridData.m_prevModel = null;
			}
		}
		else
		{
			modelInGridData.m_prevModel.InGridData.m_nextModel = modelInGridData.m_nextModel;
			if (null != modelInGridData.m_nextModel)
			{
				modelInGridData.m_nextModel.InGridData.m_prevModel = modelInGridData.m_prevModel;
			}
		}

		// Clearing the link data means the model must be added again before any further update.
		model.InGridData = null;
	}

	public IEnumerable<TModel> FindAllModelsCloseToPos(FixedVector3 vPos)
	{
		int nIndexX = MathFixed.RoundToInt(vPos.x / m_fGridSize);
		int nIndexY = MathFixed.RoundToInt(vPos.y / m_fGridSize);

		// Only the neighbouring cells are clamped, not the point's own index. A point more than
		// one cell outside the bounds gives an empty range and yields nothing.
		int nIndexX1 = Math.Max(m_nIndexMinX, nIndexX - 1) - m_nIndexMinX;
		int nIndexX2 = Math.Min(m_nIndexMaxX, nIndexX + 1) - m_nIndexMinX;
		int nIndexY1 = Math.Max(m_nIndexMinY, nIndexY - 1) - m_nIndexMinY;
		int nIndexY2 = Math.Min(m_nIndexMaxY, nIndexY + 1) - m_nIndexMinY;

		for (nIndexY = nIndexY1; nIndexY <= nIndexY2; ++nIndexY)
		{
			for (nIndexX = nIndexX1; nIndexX <= nIndexX2; ++nIndexX)
			{
				int nCell = nIndexY * m_nIndexInRowCount + nIndexX;

				Model model = m_allModelsGrid[nCell];
				while (null != model)
				{
					// Lazily yields every model in the block, including ones farther away than one
					// cell width; callers still need their own distance tests.
					yield return (TModel)model;
					model = model.InGridData.m_nextModel;
				}
			}
		}
	}

	/// <summary>
	/// Per-model link data: the cell the model is filed under and its neighbours in that cell's
	/// list.
	/// </summary>
	public class ModelInGridData
	{
		public int m_nOldIndex;
		public Model m_prevModel;
		public Model m_nextModel;
	}
}
