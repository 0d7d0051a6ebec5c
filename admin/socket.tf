<html>
<head>
<title>fenvozo administration - Socket settings</title>
<link rel="stylesheet" href="/docs/admin.css">
</head>
<body>
<h1>Socket settings</h1>
<form method="post" action="/admin">
<input type="hidden" name="form" value="socket">
<div class="toolbar">
<input type="submit" name="action" value="Server">
<input type="submit" name="action" value="Socket">
<input type="submit" name="action" value="Work Group">
<input type="submit" name="action" value="Servlets">
<input type="submit" name="action" value="Servlet Contexts">
<input type="submit" name="action" value="Aliases">
<input type="submit" name="action" value="Mime Types">
<input type="submit" name="action" value="Locales">
<input type="submit" name="action" value="Virtual Hosts">
<input type="submit" name="action" value="Messages">
<input type="submit" name="action" value="Pools">
<input type="submit" name="action" value="Realms">
<input type="submit" name="action" value="Users">
<input type="submit" name="action" value="Computers">
<input type="submit" name="action" value="Groups">
<input type="submit" name="action" value="Rights">
<input type="submit" name="action" value="ACLs">
<input type="submit" name="action" value="Resources">
<input type="submit" name="action" value="Logger">
<input type="submit" name="action" value="Templates">
<input type="submit" name="action" value="Archives">
<input type="submit" name="action" value="Session">
<input type="submit" name="action" value="Filesys">
</div>
<div class="error">%error_message%</div>
<table class="fields">
<tr><td>IP address (* for all)</td><td><input type="text" name="ip_address" value="%ip_address%" size="20"></td></tr>
<tr><td>Port</td><td><input type="text" name="port" value="%port%" size="10"></td></tr>
<tr><td>Connections</td><td><input type="text" name="connections" value="%connections%" size="10"></td></tr>
<tr><td>Maximum connections</td><td><input type="text" name="max_connections" value="%max_connections%" size="10"></td></tr>
<tr><td>Backlog</td><td><input type="text" name="backlog" value="%backlog%" size="10"></td></tr>
<tr><td>Server socket timeout</td><td><input type="text" name="server_socket_timeout" value="%server_socket_timeout%" size="10"></td></tr>
<tr><td>Socket timeout</td><td><input type="text" name="socket_timeout" value="%socket_timeout%" size="10"></td></tr>
<tr><td>Socket send buffer size</td><td><input type="text" name="socket_send_buffer_size" value="%socket_send_buffer_size%" size="10"></td></tr>
<tr><td>Socket receive buffer size</td><td><input type="text" name="socket_receive_buffer_size" value="%socket_receive_buffer_size%" size="10"></td></tr>
<tr><td>Wait on full</td><td><label><input type="radio" name="wait_on_full" value="y" %wait_on_full_y%> yes</label> <label><input type="radio" name="wait_on_full" value="n" %wait_on_full_n%> no</label></td></tr>
<tr><td>Wait on close</td><td><label><input type="radio" name="wait_on_close" value="y" %wait_on_close_y%> yes</label> <label><input type="radio" name="wait_on_close" value="n" %wait_on_close_n%> no</label> <label><input type="radio" name="wait_on_close" value="dynamic" %wait_on_close_dynamic%> dynamic</label></td></tr>
<tr><td>Linger</td><td><input type="text" name="linger" value="%linger%" size="10"></td></tr>
<tr><td>TCP no delay</td><td><label><input type="radio" name="nodelay" value="y" %nodelay_y%> yes</label> <label><input type="radio" name="nodelay" value="n" %nodelay_n%> no</label> <label><input type="radio" name="nodelay" value="dynamic" %nodelay_dynamic%> dynamic</label></td></tr>
<tr><td>Keep alive</td><td><label><input type="radio" name="keep_alive" value="y" %keep_alive_y%> yes</label> <label><input type="radio" name="keep_alive" value="n" %keep_alive_n%> no</label></td></tr>
<tr><td>Keep-alive requests</td><td><input type="text" name="keep_alive_requests" value="%keep_alive_requests%" size="10"></td></tr>
<tr><td>Keep-alive timeout (seconds)</td><td><input type="text" name="keep_alive_timeout" value="%keep_alive_timeout%" size="10"></td></tr>
<tr><td>Socket source</td><td><label><input type="radio" name="socket_source" value="main" %socket_source_main%> main</label> <label><input type="radio" name="socket_source" value="queue" %socket_source_queue%> queue</label> <label><input type="radio" name="socket_source" value="worker" %socket_source_worker%> worker</label></td></tr>
<tr><td>Socket handler class</td><td><input type="text" name="plain_socket_handler_class_file" value="%plain_socket_handler_class_file%" size="40"></td></tr>
<tr><td>Socket handler parameters (name=value a line)</td><td><textarea name="plain_socket_handler_parameters" rows="4" cols="50">%plain_socket_handler_parameters%</textarea></td></tr>
</table>
<p>
<input type="submit" name="action" value="Save">
<input type="submit" name="action" value="Cancel">
<input type="submit" name="action" value="Help">
</p>
</form>
</body>
</html>
