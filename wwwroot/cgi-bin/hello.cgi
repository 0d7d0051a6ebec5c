#!/bin/sh
# A CGI script: echoes the request method, its query string and, on POST, the body it was handed.
if [ "$QUERY_STRING" = "redirect" ]; then
  printf 'Location: /ssi/index.shtml\r\n\r\n'
  exit 0
fi
if [ "$QUERY_STRING" = "created" ]; then
  printf 'Status: 201 Created\r\n\r\n'
  exit 0
fi
if [ "$QUERY_STRING" = "forbidden" ]; then
  printf 'Status: 403 Forbidden\r\nContent-Type: text/plain\r\n\r\nnot for you\n'
  exit 0
fi
printf 'Content-Type: text/plain\r\nX-CGI: hello\r\n\r\n'
echo "method=$REQUEST_METHOD"
echo "query=$QUERY_STRING"
echo "script=$SCRIPT_NAME"
echo "path_info=$PATH_INFO"
if [ "$REQUEST_METHOD" = "POST" ]; then
  echo "content_type=$CONTENT_TYPE"
  echo "content_length=$CONTENT_LENGTH"
  printf 'body='
  head -c "${CONTENT_LENGTH:-0}"
  echo
fi
