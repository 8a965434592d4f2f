/*
 * Shows a small status window while the stock service starts in the background. The constructor
 * builds the controls and initializes the shared data in 全局数据. It then runs t_开启服务 on a pool
 * thread, so the UI thread stays free while the host opens. That method returns to the UI thread
 * through the form's BeginInvoke: on success it swaps the two status labels, and on failure it
 * reports the error and closes the form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.ServiceModel;


namespace 模拟服务端
{
    public class 主窗口 : System.Windows.Forms.Form
    {
        /// <summary>
        /// label2 and label4 sit at the same position, so only one is shown at a time: label4 while
        /// the host is starting and label2 once it is open.
        /// </summary>
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label1;
        /// <summary>
        /// 清理正在使用的所有资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.label2 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(71, 36);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(77, 12);
            this.label2.TabIndex = 0;
            this.label2.Text = "服务已启动！";
            this.label2.Visible = false;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(71, 36);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(137, 12);
            this.label4.TabIndex = 4;
            this.label4.Text = "服务启动中，请稍等……";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(262, 70);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(29, 12);
            this.label1.TabIndex = 5;
            this.label1.Text = "v0.5";
            // 
            // 主窗口
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(309, 88);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label2);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.MaximizeBox = false;
            this.Name = "主窗口";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "简单的股票交易系统模拟服务端";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Assigned and opened on the background thread, and kept referenced here for the life of
        /// the form.
        /// </summary>
        private ServiceHost host = null;
        public 主窗口()
        {
            InitializeComponent();

            //调用全局数据初始化函数……
            全局数据.初始化();

            //真正启动服务的工作交给另一个异步线程完成，免得阻塞管理线程。
            Action t = t_开启服务;
            t.BeginInvoke(null, null);

        }


        #region 异步线程t_相关的方法
        void t_开启服务()
        {
            try { 
                host = new ServiceHost(typeof(模拟服务端服务实现));
                // Raises MaxItemsInObjectGraph to int.MaxValue on the ServiceBehavior attribute
                // taken from the implementation class. This lets large replies, such as long price
                // histories, serialize without hitting the default item limit.
                foreach (var behavior in host.Description.Behaviors)
                {
                    if (behavior is System.ServiceModel.ServiceBehaviorAttribute)
                    {
                        ((System.ServiceModel.ServiceBehaviorAttribute)behavior).MaxItemsInObjectGraph = int.MaxValue;
                    }
                }
                if (host.State != CommunicationState.Opened)
                {
                    host.Open();

                }
                this.BeginInvoke(new EventHandler(_开启服务正常),null, EventArgs.Empty);
            }
            catch(Exception exp)
            {
                MessageBox.Show("开启服务时出错！"+exp.Message);
                this.BeginInvoke(new EventHandler(_退出程序), null, EventArgs.Empty);
                
            }
        }
        #endregion

        #region 主控件的事件响应器
        void _退出程序(object o,EventArgs e)
        {
            Close();
        }
        #endregion

        #region 线程间同步的响应器
        void _开启服务正常(object o,EventArgs e)
        {
            label2.Visible = true;
            label4.Visible = false;
        }

        #endregion

    }
}
