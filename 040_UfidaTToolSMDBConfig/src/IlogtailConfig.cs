/*
 * Holds settings for an ilogtail agent: a configuration server address, a list of ServerAddress
 * entries, and resource and buffer limits. Both classes are marked serializable and carry only
 * auto-properties, with no checks on ranges or units.
 */
using System;
using System.Collections.Generic;

namespace Ufida.T.Tool.SM.DBConfig
{
    [System.Serializable]
    public class IlogtailConfig
    {

        /// <summary>
        /// 调用ilogtail配置服务接口的地址
        /// </summary>
        public string config_server_address { get; set; }
        /// <summary>
        /// 接收下发配置的地址
        /// </summary>
        public List<ServerAddress> data_server_list { get; set; }
        /// <summary>
        /// CPU使用率上限，单位无实际意义 0-1  0.4表示40%
        /// </summary>
        public float cpu_usage_limit { get; set; }
        /// <summary>
        /// 内存使用上限 单位 M
        /// </summary>
        public long mem_usage_limit { get; set; }
        /// <summary>
        /// Neither byte-rate value is range-checked here; each holds whatever is assigned.
        /// </summary>
        public long max_bytes_per_sec { get; set; }
        public long bytes_per_sec { get; set; }
        //缓冲区文件的个数 
        public long buffer_file_num { get; set; }
        //每个缓冲区的块大小(MB)
        public long buffer_file_size { get; set; }
        //内存缓冲区的EventGroup个数 
        public long buffer_map_num { get; set; }
        //是否开放环境变量
        public bool enable_env_ref_in_config { get; set; }
    }
    
    /// <summary>
    /// One entry of data_server_list, pairing a cluster label with an endpoint string whose
    /// address-and-port form is not checked here.
    /// </summary>
    [System.Serializable]
    public class ServerAddress
    {
        /// <summary>
        /// 测试使用的集群标识
        /// </summary>
        public string cluster { get; set; }
        /// <summary>
        /// cluster目标集群下发服务器的地址和端口
        /// </summary>
        public string endpoint { get; set; }
    }

    
}
