#pragma warning disable 0108

using System;
using System.Windows.Forms;
using System.Data.SqlClient;
using IXMENEX;

namespace IXMENEX
{
	internal partial class frmNewTest : IXMENEX.frmOKCancelApplyBase
	{ 
		private void udMissionThreshold_ValueChanged(object sender, System.EventArgs e)
		{
			// The null check skips the update while m_TestTypeSelector is unassigned, because
			// reading SelectedTestType from a null selector would throw a NullReferenceException.
			if (m_TestTypeSelector != null)
			{
				// SelectedTestType is cast to TestType because EstimatedTimeUpdate takes that
				// type.
				EstimatedTimeUpdate((TestType)m_TestTypeSelector.SelectedTestType);
			}
		}

		private void nUDTDTestAmps_ValueChanged(object sender, System.EventArgs e)
		{
			if (m_TestTypeSelector != null)
			{
				EstimatedTimeUpdate((TestType)m_TestTypeSelector.SelectedTestType);
			}
		}

		private void nUDppCurrentIncrement_ValueChanged(object sender, System.EventArgs e)
		{
			if (m_TestTypeSelector != null)
			{
				EstimatedTimeUpdate((TestType)m_TestTypeSelector.SelectedTestType);
			}
		}

		private void updPowerProfileInitialCurrent_ValueChanged(object sender, System.EventArgs e)
		{
			if (m_TestTypeSelector != null)
			{
				EstimatedTimeUpdate((TestType)m_TestTypeSelector.SelectedTestType);
			}
		}

		private void nUDppCutoffCurrent_ValueChanged(object sender, System.EventArgs e)
		{
			if (m_TestTypeSelector != null)
			{
				EstimatedTimeUpdate((TestType)m_TestTypeSelector.SelectedTestType);
			}
		}

		/// <summary>
		/// This is the only handler driven by a selection change rather than a numeric value
		/// change.
		/// </summary>
		private void cboppHoldTime_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (m_TestTypeSelector != null)
			{
				EstimatedTimeUpdate((TestType)m_TestTypeSelector.SelectedTestType);
			}
		}

		private void udDutyCycleLoad_ValueChanged(object sender, System.EventArgs e)
		{
			if (m_TestTypeSelector != null)
			{
				EstimatedTimeUpdate((TestType)m_TestTypeSelector.SelectedTestType);
			}
		}

		private void udDutyCyclePeriodOn_ValueChanged(object sender, System.EventArgs e)
		{
			if (m_TestTypeSelector != null)
			{
				EstimatedTimeUpdate((TestType)m_TestTypeSelector.SelectedTestType);
			}
		}

		private void udDutyCyclePeriodOff_ValueChanged(object sender, System.EventArgs e)
		{
			if (m_TestTypeSelector != null)
			{
				EstimatedTimeUpdate((TestType)m_TestTypeSelector.SelectedTestType);
			}
		}

		private void updDutyCycleMaxCycles_ValueChanged(object sender, System.EventArgs e)
		{
			if (m_TestTypeSelector != null)
			{
				EstimatedTimeUpdate((TestType)m_TestTypeSelector.SelectedTestType);
			}
		}

		private void pnlBattery_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
		}
		
		protected override void Dispose(bool disposing)
		{
			// Components are released only on an explicit dispose, and components may be null.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			// The base class is disposed whether or not disposing is true.
			base.Dispose(disposing);
		}
	}
}
