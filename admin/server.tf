<html>
<head>
<title>fenvozo administration - Server settings</title>
<link rel="stylesheet" href="/docs/admin.css">
</head>
<body>
<h1>Server settings</h1>
<form method="post" action="/admin">
<input type="hidden" name="form" value="server">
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
<tr><td>Administrator username</td><td><input type="text" name="username" value="%username%" size="40"></td></tr>
<tr><td>Administrator password</td><td><input type="password" name="password" value="%password%" size="40"></td></tr>
<tr><td>Verify password</td><td><input type="password" name="vpassword" value="%vpassword%" size="40"></td></tr>
<tr><td>Default pages</td><td><input type="text" name="default" value="%default%" size="40"></td></tr>
<tr><td>Input buffer size</td><td><input type="text" name="input_buffer_size" value="%input_buffer_size%" size="10"></td></tr>
<tr><td>Output buffer size</td><td><input type="text" name="output_buffer_size" value="%output_buffer_size%" size="10"></td></tr>
<tr><td>Maximum request header length</td><td><input type="text" name="max_request_header_length" value="%max_request_header_length%" size="10"></td></tr>
<tr><td>Maximum request header count</td><td><input type="text" name="max_request_header_count" value="%max_request_header_count%" size="10"></td></tr>
<tr><td>Maximum request content length</td><td><input type="text" name="max_request_content_length" value="%max_request_content_length%" size="10"></td></tr>
<tr><td>Maximum client requests</td><td><input type="text" name="max_client_requests" value="%max_client_requests%" size="10"></td></tr>
<tr><td>Contexts directory</td><td><input type="text" name="contextdir" value="%contextdir%" size="40"></td></tr>
<tr><td>Templates directory</td><td><input type="text" name="templatesdir" value="%templatesdir%" size="40"></td></tr>
<tr><td>Shutdown delay (seconds)</td><td><input type="text" name="shutdown_delay" value="%shutdown_delay%" size="10"></td></tr>
<tr><td>Connection pool interval (seconds)</td><td><input type="text" name="connection_pool_interval" value="%connection_pool_interval%" size="10"></td></tr>
<tr><td>Server protocol</td><td><label><input type="radio" name="server_protocol" value="dynamic" %server_protocol_dynamic%> as the client asks</label> <label><input type="radio" name="server_protocol" value="HTTP/1.0" %server_protocol_http_1_0%> HTTP/1.0</label> <label><input type="radio" name="server_protocol" value="HTTP/1.1" %server_protocol_http_1_1%> HTTP/1.1</label></td></tr>
<tr><td>Shell</td><td><label><input type="radio" name="shell" value="y" %shell_y%> yes</label> <label><input type="radio" name="shell" value="n" %shell_n%> no</label></td></tr>
<tr><td>Security</td><td><label><input type="radio" name="security" value="y" %security_y%> yes</label> <label><input type="radio" name="security" value="n" %security_n%> no</label></td></tr>
<tr><td>DNS lookup</td><td><label><input type="radio" name="dns_lookup" value="y" %dns_lookup_y%> yes</label> <label><input type="radio" name="dns_lookup" value="n" %dns_lookup_n%> no</label></td></tr>
<tr><td>Servlet chaining</td><td><label><input type="radio" name="servlet_chaining" value="y" %servlet_chaining_y%> yes</label> <label><input type="radio" name="servlet_chaining" value="n" %servlet_chaining_n%> no</label></td></tr>
<tr><td>Remote administration</td><td><label><input type="radio" name="remote_admin" value="y" %remote_admin_y%> yes</label> <label><input type="radio" name="remote_admin" value="n" %remote_admin_n%> no</label></td></tr>
<tr><td>Debug</td><td><label><input type="radio" name="debug" value="y" %debug_y%> yes</label> <label><input type="radio" name="debug" value="n" %debug_n%> no</label></td></tr>
<tr><td>Obscure server</td><td><label><input type="radio" name="obscure_server" value="y" %obscure_server_y%> yes</label> <label><input type="radio" name="obscure_server" value="n" %obscure_server_n%> no</label></td></tr>
<tr><td>Multi-line request headers</td><td><label><input type="radio" name="multiline_request_headers" value="y" %multiline_request_headers_y%> yes</label> <label><input type="radio" name="multiline_request_headers" value="n" %multiline_request_headers_n%> no</label></td></tr>
<tr><td>Content negotiation</td><td><label><input type="radio" name="content_negotiation" value="y" %content_negotiation_y%> yes</label> <label><input type="radio" name="content_negotiation" value="n" %content_negotiation_n%> no</label></td></tr>
<tr><td>Send Vary</td><td><label><input type="radio" name="send_vary" value="y" %send_vary_y%> yes</label> <label><input type="radio" name="send_vary" value="n" %send_vary_n%> no</label></td></tr>
<tr><td>Default language</td><td><input type="text" name="default_language" value="%default_language%" size="10"></td></tr>
<tr><td>Default country</td><td><input type="text" name="default_country" value="%default_country%" size="10"></td></tr>
<tr><td>Default variant</td><td><input type="text" name="default_variant" value="%default_variant%" size="10"></td></tr>
<tr><td>Default charset</td><td><input type="text" name="default_charset" value="%default_charset%" size="20"></td></tr>
<tr><td>Default content encoding</td><td><input type="text" name="default_content_encoding" value="%default_content_encoding%" size="40"></td></tr>
<tr><td>Content encodings (one a line)</td><td><textarea name="content_encodings" rows="4" cols="50">%content_encodings%</textarea></td></tr>
<tr><td>Default content type</td><td><input type="text" name="default_content_type" value="%default_content_type%" size="40"></td></tr>
<tr><td>Content types (one a line)</td><td><textarea name="content_types" rows="4" cols="50">%content_types%</textarea></td></tr>
</table>
<p>
<input type="submit" name="action" value="Save">
<input type="submit" name="action" value="Cancel">
<input type="submit" name="action" value="Help">
</p>
</form>
</body>
</html>
